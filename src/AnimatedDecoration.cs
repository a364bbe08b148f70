/*
 * Cycles a sprite renderer through a list of frames, showing each one for 1/fps seconds of
 * accumulated frame time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
	public class AnimatedDecoration : Entity
	{
		#region Variables 
		public SpriteRenderer rend;
		public List<Sprite> frames; //inspector
		public float fps = 12.0f; // inspector

		private float ticker;
		private int index;

		#endregion
		#region Awake / Start / Update
		void Start()
		{
		}
		void Update()
		{
			ticker += Time.deltaTime;
			if (ticker > (1.0f / fps))
			{
				// The overshoot is kept instead of being reset to zero, so the rate holds on
				// average; at 12 fps each frame lasts about 0.083 s.
				ticker -= (1.0f / fps);
				index++;
				// After the last frame the index wraps back to 0.
				index %= frames.Count;
				rend.sprite = frames[index];
			}

		}
		#endregion
		#region External API 
		#endregion
		#region Package methods
		#endregion
		#region Private Helpers
		#endregion
	}
}
