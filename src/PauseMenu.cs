using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BatGame
{
/// <summary>
/// Class is responsible for ingame pause menu.
/// It should have all functions that implement
/// all features from in game menu. (exit, resume)
/// </summary>
public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Hidden at start; while the menu is shown, time stands still.
	/// </summary>
	public GameObject pauseMenu;
	public Button quit;
	public Button resume;

	private bool isPaused = false;

	/// <summary>
	/// The listeners are added at Start, so the buttons must already be assigned by then.
	/// </summary>
	void Start()
	{
		pauseMenu.SetActive( false );
		//when someone push exit button it invokes Exit() function	
		quit.onClick.AddListener( () =>
		{
			Exit();
		} );

		//when someone push resume button it invokes ResumeGame() function
		resume.onClick.AddListener( () =>
		{
			ResumeGame();
		} );
	}


	/// <summary>
	/// Escape switches the menu between shown and hidden through Pause.
	/// </summary>
	void Update()
	{

		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			Pause();
		}
	}

	/// <summary>
	/// Pause the game or resume it, depends on isPaused bool
	/// </summary>
	void Pause()
	{
		if ( !isPaused )
		{
			isPaused = true;
			pauseMenu.SetActive( true );
			Time.timeScale = 0;
		}
		else
		{
			isPaused = false;
			pauseMenu.SetActive( false );
			Time.timeScale = 1;

		}
	}

	/// <summary>
	/// Function for quiting the Application
	/// </summary>
	public void Exit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Function to resume game.
	/// </summary>
	public void ResumeGame()
	{
		isPaused = false;
		pauseMenu.SetActive( false );
		Time.timeScale = 1;

	}
}
}
