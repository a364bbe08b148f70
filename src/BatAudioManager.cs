/*
 * Plays the bat's flap and chirp sounds. The flap emitter is taken from this object and the chirp
 * emitter from the parent chain. playFlapSound plays only while the parent object is tagged "Bat",
 * while playChirpSound plays with no check.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace BatGame
{
	public class BatAudioManager : MonoBehaviour
	{
		#region Variables 

		public static BatAudioManager bat_audio_manager;
		public StudioEventEmitter flap_emitter;
		public StudioEventEmitter chirp_emitter;

		#endregion

		#region Start / Update / Awake

		void Awake()
		{
		}

		void Start()
		{
			// Start reads transform.parent, so this object needs a parent, or that line throws.
			flap_emitter = GetComponent<StudioEventEmitter>();
			// Searched from the parent up, since this object's own emitter is the flap's.
			chirp_emitter = transform.parent.GetComponentInParent<StudioEventEmitter>();


			AnimationEvent flap_event = new AnimationEvent();

			flap_event.time = 0.0f;
			flap_event.functionName = "playFlapSound";



		}
		void Update()
		{

		}
		#endregion
		#region ExtraAPIS
		public void playFlapSound()
		{
			// The tag is read on the parent, not on this object.
			if (transform.parent.gameObject.tag == "Bat")
			{
				flap_emitter.Play();
			}
		}

		public void playChirpSound()
		{
			chirp_emitter.Play();
		}
		#endregion


	}
}
