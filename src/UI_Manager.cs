using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using FMOD; 
using FMODUnity;
using FMOD.Studio; 

namespace BatGame
{
    /// <summary>
    /// Title menu handler: starts the title music, loads the first level and reloads the current
    /// one.
    /// </summary>
    public class UI_Manager : MonoBehaviour
    {
        // in case we change the level one name
        public string level_one_path;

        // FMOD
        EventInstance title_event;
        string title_music = "event:/Ambience/TitleMenu";


        // Use this for initialization
        void Start()
        {
            // FMOD stuff
            title_event = RuntimeManager.CreateInstance(title_music);
            // The title music instance is started here, and stopped and released in OnDestroy.
            title_event.start();


            // Only when no level path is set in the inspector.
            if (string.IsNullOrEmpty(level_one_path)) level_one_path = "_Scenes/Sandbox";
        }

        void OnDestroy()
        {
            title_event.stop(STOP_MODE.ALLOWFADEOUT);
            title_event.release();
        }

        public void QuitGame()
        {
            // Ends play mode in the editor, and the game in a built player.
#if UNITY_EDITOR
            EditorApplication.isPlaying = false; 
#else
            Application.Quit();
#endif
        }

        public void StartGame()
        {
            SceneManager.LoadScene(level_one_path);
        }

        public void ResetCurrentLevel()
        {
            int activeSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
            // Reloading by build index restarts the active scene from its saved state.
            SceneManager.LoadScene(activeSceneBuildIndex);
        }

        // Update is called once per frame
        void Update()
        {
            // R reloads the level from any scene that contains this component.
            if (Input.GetKeyDown(KeyCode.R))
            {
                ResetCurrentLevel();
            }
        }
    }
}
