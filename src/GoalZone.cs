/*
 * Raises onWin each time a "Bat"-tagged collider enters its trigger, and in the editor draws its
 * box in red.
 */
using UnityEngine;

namespace BatGame
{
	[RequireComponent(typeof(BoxCollider2D))]
	public class GoalZone : Entity
	{

		public delegate void GoalEvent();
		public event GoalEvent onWin;

		public BoxCollider2D coll;

		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.CompareTag("Bat"))
			{
				// With no subscribers the entry does nothing.
				if (onWin != null)
				{
					onWin();
				}
			}
		}

		void OnDrawGizmos()
		{
			// The gizmo colour is restored so other gizmos keep their own colour.
			Color save = Gizmos.color;
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(transform.position + (Vector3)coll.offset, coll.size);
			Gizmos.color = save;
		}
	}
}
