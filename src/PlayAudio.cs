using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class PlayAudio : MonoBehaviour {

	private EventInstance title_event;
	private string title_music = "event:/Ambience/TitleMenu";

	// Use this for initialization
	void Start () {
		
		// The FMOD event instance is created and started here, and stopped and released in OnDestroy.
		title_event = RuntimeManager.CreateInstance (title_music);
		title_event.start ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy () {
		title_event.stop (STOP_MODE.ALLOWFADEOUT);
		title_event.release ();
	}
}
