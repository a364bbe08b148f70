/*
 * Drives the music emitter on this object. The music starts on Start, and UpdateValues, which
 * receives the running amplifier hit count, sets FMOD parameters when the count reaches exactly 1,
 * 4, 8, 12 or 16. At 16 it also starts a coroutine that loads the credits scene twelve seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.SceneManagement;

namespace BatGame
{
	public class AudioManager : Entity
	{
		#region Variables 

		private StudioEventEmitter music_emitter;
		public GameObject player;
		public GameObject amplifier;
		public static AudioManager audio_manager;
		private EventInstance music_event;
		private StudioEventEmitter ambient_emitter_1;
		public float level_two_music;

		[EventRef]
		public string[] ambient_event_paths;

		#endregion

		void Awake()
		{
			// The emitter is fetched in Awake, so it is already set when Start calls Play.
			music_emitter = GetComponent<StudioEventEmitter>();
		}

		void Start()
		{
			music_emitter.Play();

		}
		void Update()
		{

		}

		#region ExtraAPIS
		/// <summary>
		/// Only those exact counts change anything; a count of 5, for example, is just logged.
		/// </summary>
		public void UpdateValues(int numHit)
		{
			
			if (numHit == 1)
			{
				music_emitter.SetParameter("ToLvl1", 1.0f);
				Debug.Log("Lvl1");
			}
			if (numHit == 4)
			{
				music_emitter.SetParameter("ToLvl2", 1.0f);
				Debug.Log("Lvl2");
			}
			if (numHit == 8)
			{
				music_emitter.SetParameter("Key Event", 1.0f);
				Debug.Log("Key event 1");
			}
			if(numHit == 12)
			{
				music_emitter.SetParameter("Key Event", 2.0f);
				Debug.Log("Key event 2");
			}
			if(numHit == 16)
			{
				music_emitter.SetParameter("GameEnding", 1.0f);
				// The coroutine is started by name, so the string has to match the Delay method.
				StartCoroutine("Delay");
				Debug.Log("Game ending");
			}
			Debug.Log(numHit);
		}

		public void playAmplifierSound()
		{
			StudioEventEmitter amplifier_source = amplifier.GetComponent<StudioEventEmitter>();
			amplifier_source.Play();
		}

		#endregion


		IEnumerator Delay()
		{
			yield return new WaitForSeconds(12);
			SceneManager.LoadScene("_Scenes/Credits");
		}
	}
}
