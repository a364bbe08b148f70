/*
 * When a wave first hits it, the amplifier adds one to a hit count shared by every amplifier,
 * passes the new total to the audio manager, plays its own emitter and then keeps emitting waves.
 * OnWaveCollide starts SpawnWave repeating once a second. Each SpawnWave builds wave settings from
 * the fields and starts Chirp, which asks the shared wave manager for two waves half a second
 * apart. A lit amplifier therefore sends out a pair of waves every second, with nothing here to
 * stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
	public class AmplifierController : Entity, WaveReciever
	{
		#region Variables
		/// <summary>
		/// Static, so one count is shared by all amplifiers, and nothing in this class resets it.
		/// </summary>
		public static int numHit;

		public Behaviour halo;
		public float haloDuration;
		private Rigidbody2D rb;
		private bool beingCarried;
		private bool onCoolDown;
		public bool activated;
		public float coolDownTime;
		private float maxMovSpeed;
		public AudioManager manager;

		public float waveSpeed = 3;
		public float angle = 180;
		public float waveMaxLifetime = 2;
		public float waveWidth = 90;
		public float wavePower = 3;
		public float waveRadius = 0.5f;
		#endregion

		#region Start / Update
		void Start()
		{

		}

		void Update()
		{

		}
		#endregion

		#region Interface implementations
		public void OnWaveCollide(WaveParticleCollision coll)
		{
			// Nothing in this class sets activated back to false, so each amplifier counts at most
			// once however many waves reach it.
			if (!activated)
			{
				numHit++;
				manager.UpdateValues(numHit);

				activated = true;
				GetComponent<FMODUnity.StudioEventEmitter>().Play();
				// The first SpawnWave runs at once, with no delay, and the next ones follow every
				// second.
				InvokeRepeating("SpawnWave", 0, 1);
			}

		}
		#endregion
		#region Package methods
		public void SpawnWave()
		{
			Wave.WaveParams waveParams = new Wave.WaveParams();
			waveParams.speed = waveSpeed;
			waveParams.maxLifetime = 1;
			waveParams.angle = angle;
			waveParams.width = waveWidth;
			waveParams.power = wavePower;
			waveParams.radius = waveRadius;
			waveParams.ignoreCollisionEvents = true;

			StartCoroutine(Chirp(waveParams));
		}


		#endregion
		#region Private Helpers
		IEnumerator Chirp(Wave.WaveParams waveParams)
		{
			WaveManager.wmanager.GenerateWave(transform.position, waveParams);
			yield return new WaitForSeconds(0.5f);
			WaveManager.wmanager.GenerateWave(transform.position, waveParams);

		}
		#endregion
		#region Debugging
		void OnDrawGizmos()
		{
			// The rotation is about Vector3.back, so angle 0 points up and 90 points right; the
			// default 180 draws the ray straight down.
			Vector3 target = Quaternion.AngleAxis(angle, Vector3.back) * Vector3.up;
			Gizmos.DrawRay(transform.position, target);
			// The side rays sit half of waveWidth either side of the centre ray; with the default
			// 90 they are at 135 and 225 degrees.
			Vector3 leftBoundary = Quaternion.AngleAxis(-waveWidth * 0.5f, Vector3.back) * target;
			Vector3 rightBoundary = Quaternion.AngleAxis(waveWidth * 0.5f, Vector3.back) * target;
			Gizmos.DrawRay(transform.position, leftBoundary);
			Gizmos.DrawRay(transform.position, rightBoundary);
		}
		#endregion
	}
}
