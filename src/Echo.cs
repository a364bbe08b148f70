/*
 * Plays the player's current chirp clip when a wave reaches this object, then ignores hits for
 * half a second, so a burst of wave particles gives a single echo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
	[RequireComponent(typeof(AudioSource))]
	public class Echo : Entity, WaveReciever
	{
		#region Variables 
		private bool isPlaying;
		private AudioSource echo_source;
		#endregion
		#region Awake / Start / Update
		void Start()
		{
			echo_source = GetComponent<AudioSource>();
			isPlaying = false;


		}
		void Update()
		{

		}
		#endregion
		#region Interface implementations
		public void OnWaveCollide(WaveParticleCollision coll)
		{
			if (!isPlaying)
			{
				isPlaying = true;
				// The clip is read from the static PlayerController state at each hit, so it
				// always matches the chirp currently selected.
				echo_source.clip = PlayerController.chirp_clips[PlayerController.current_chirp_index];
				echo_source.Play();
				StartCoroutine(Cooldown());
			}
		}
		#endregion
		#region Package methods
		#endregion
		#region Private Helpers
		IEnumerator Cooldown()
		{
			yield return new WaitForSeconds(0.5f);
			isPlaying = false;
		}
		#endregion
		#region External API 
		#endregion
	}
}
