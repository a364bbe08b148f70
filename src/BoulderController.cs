/*
 * A boulder that wave particles push: each hit adds force at the hit point along the particle's
 * direction, and every frame the rolling sound is fed the boulder's speed. The first hit also
 * plays the player's current chirp clip as an echo, and further echoes are muted for three
 * seconds. If it strikes a "Grate"-tagged object while moving, it tells that object to destroy
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace BatGame
{
	[RequireComponent(typeof(AudioSource))]
	[RequireComponent(typeof(StudioEventEmitter))]
	public class BoulderController : Entity, WaveReciever
	{
		#region Variables 

		private Rigidbody2D rb;
		private bool isPushed;
		private bool isPlaying;
		public float particleForce = 1;
		private AudioSource echo_source;
		private StudioEventEmitter rolling_boulder_emitter;
		#endregion

		#region Start / Update / Awake
		void Start()
		{
			echo_source = GetComponent<AudioSource>();
			isPlaying = false;
			rb = GetComponent<Rigidbody2D>();
			isPushed = false;
			rolling_boulder_emitter = GetComponent<StudioEventEmitter>();
			// The parameter is the speed times ten; a speed of 0.5 units/s sends 5.
			rolling_boulder_emitter.SetParameter("BoulderVelocity", rb.velocity.magnitude * 10);
			rolling_boulder_emitter.Play();

		}
		void Update()
		{
			rolling_boulder_emitter.SetParameter("BoulderVelocity", rb.velocity.magnitude * 10);
		}
		#endregion

		void OnCollisionEnter2D(Collision2D coll)
		{
			// A boulder that is resting against a grate does not break it.
			if (coll.gameObject.tag == "Grate" && rb.velocity != new Vector2(0, 0))
			{
					coll.gameObject.SendMessage("GetDestroyed");
			}
		}
		#region Interface implementations
		public void OnWaveCollide(WaveParticleCollision coll)
		{
			// The force is applied on every hit, including hits during the echo cooldown.
			rb.AddForceAtPosition(coll.particle.direction * particleForce, coll.point);
			if(!isPlaying)
			{
				isPlaying = true;
				echo_source.clip = PlayerController.chirp_clips[PlayerController.current_chirp_index];
				echo_source.Play();
				print("Echo: " + name);
				StartCoroutine(cooldown());
			}
		}
		#endregion
		#region Package methods
		IEnumerator cooldown()
		{
			yield return new WaitForSeconds(3);
			isPlaying = false;
		}
		#endregion
		#region Private Helpers
		#endregion
		#region External API 
		#endregion
	}
}
