/*
 * Trigger that, when an object tagged Bat enters it, loads the next scene in level_paths, or the
 * main menu after the last level or from an unlisted scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BatGame
{
public class LevelManager : MonoBehaviour
{
	public string[] level_paths;


	void Start()
	{

	}

	void Update()
	{
	}

	int GetCurrentLevel()
	{
		string path = SceneManager.GetActiveScene().path;
		for ( int i = 0; i < level_paths.Length; i++ )
		{
			// Matching is by substring of the active scene's path, so the first entry contained in
			// it wins.
			if ( path.Contains( level_paths[i] ) )
			{
				return i;
			}
		}
		return -1;
	}

	void GoToNextLevel()
	{
		int current_level = GetCurrentLevel();
		if ( current_level != -1 && current_level < level_paths.Length - 1 )
		{
			SceneManager.LoadScene( level_paths[ current_level + 1 ] );
		}
		else
		{
			SceneManager.LoadScene( "_Scenes/Main_Menu" );
		}
	}

	void OnTriggerEnter2D( Collider2D other )
	{
		if ( other.tag == "Bat" )
		{
			// The trigger is switched off before loading so that a second touch does not start
			// another load.
			this.GetComponent<Collider2D>().enabled = false;
			GoToNextLevel();
		}
	}

}
}
