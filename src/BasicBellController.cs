/*
 * A bell answers a wave hit by sending out one wave of its own, aimed from the surface normal of
 * the hit according to its BellType. It then ignores hits for coolDownTime seconds and lights its
 * halo for haloDuration seconds. Each wave lives long enough to travel twice the bell's current
 * distance from the player. While beingCarried is set, FixedUpdate moves the bell with the input
 * axes; otherwise the bell is held still. Start finds the player by the name "Bat", so that object
 * has to exist then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BatGame;
using FMODUnity;
using FMOD.Studio;

namespace BatGame
{
	public class BasicBellController : MonoBehaviour, WaveReciever
	{
		#region Variables 
		public enum BellType
		{
			Straight,
			RightAngleClockWise,
			RightAngleCounterClockWise
		};

		public BellType TheType;
		public Behaviour halo;
		public float haloDuration;
		private Rigidbody2D rb;
		private GameObject player;
		private bool beingCarried;
		private bool onCoolDown;
		public float coolDownTime;
		private float maxMovSpeed;

		public float waveSpeed = 3;
		public float waveMaxLifetime = 2;
		public float waveWidth = 90;
		public float wavePower = 3;
		public float waveRadius = 0.5f;
		#endregion
		#region Awake / Start / Update
		void Awake()
		{
		}
		void Start()
		{
			player = GameObject.Find("Bat");
			rb = GetComponent<Rigidbody2D>();
			// The player's speed is copied once here, so later changes to it are not picked up.
			maxMovSpeed = player.GetComponent<PlayerController>().maxMovSpeed;

			halo = (Behaviour)GetComponent("Halo");
			halo.enabled = false;
			beingCarried = false;
		}
		void Update()
		{

		}

		void FixedUpdate()
		{
			if (beingCarried)
			{
				float moveHorizontal = Input.GetAxis("Horizontal");

				float moveVertical = Input.GetAxis("Vertical");

				Vector2 movement = new Vector2(moveHorizontal*maxMovSpeed, moveVertical*maxMovSpeed);

				rb.velocity = movement;
			}
			else
			{
				// The velocity is zeroed on every physics step, so a push from another body never
				// leaves the bell drifting.
				rb.velocity = new Vector2(0, 0);
			}
		}

		private void haloOn()
		{
			halo.enabled = true;
			Invoke("haloOff", haloDuration);
		}

		private void haloOff()
		{
			halo.enabled = false;

		}
		#endregion
		#region Interface implementations
		public void OnWaveCollide(WaveParticleCollision coll)
		{
			if (!onCoolDown)
			{
				onCoolDown = true;
				Wave.WaveParams waveParams = new Wave.WaveParams();

				waveParams.speed = waveSpeed;
				float currDist = Vector2.Distance(player.transform.position, transform.position);
				// For example, a distance of 4 at speed 3 gives a lifetime of 8/3, about 2.67 s,
				// which covers 8 units.
				waveParams.maxLifetime = currDist * 2 / waveSpeed;

				// Vector2.Angle gives only 0 to 180 degrees, so the angle is taken as negative when the
				// normal points down, or a hit from below would act as one from above.
				float normalAngle = Vector2.Angle(new Vector2(-1, 0), coll.normal) * (coll.normal.y < 0 ? -1 : 1);
				// A normal of (-1, 0) gives normalAngle 0, so the wave angle is 90 for Straight, 0
				// for clockwise and 180 for counterclockwise.
				if (TheType == BellType.Straight)
				{
					waveParams.angle = normalAngle + 90;

				}
				else if (TheType == BellType.RightAngleClockWise)
				{
					waveParams.angle = normalAngle;

				}
				else if (TheType == BellType.RightAngleCounterClockWise)
				{
					waveParams.angle = normalAngle + 180;

				}

				waveParams.width = waveWidth;
				waveParams.power = wavePower;
				waveParams.radius = waveRadius;

				WaveManager.wmanager.GenerateWave(transform.position, waveParams);
				StartCoroutine(coolDown());
				// This drops any pending haloOff from an earlier hit, so the new halo gets its
				// full haloDuration.
				CancelInvoke();
				haloOn();



			}
		}
		#endregion
		#region Package methods 
		/// <summary>
		/// This coroutine is the only thing that clears onCoolDown, ending the hit lockout.
		/// </summary>
		IEnumerator coolDown()
		{
			yield return new WaitForSeconds(coolDownTime);
			onCoolDown = false;
		}
		#endregion
		#region Private Helpers 
		#endregion
		#region External API 
		#endregion
	}
}
