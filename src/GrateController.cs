/*
 * Builds a row of grateLength copies of the tile under this object and resizes its box collider.
 * GetDestroyed, which a moving boulder sends, turns the collider off; glass grates also play each
 * tile's break animation and then destroy the tiles.
 */
using UnityEngine;

namespace BatGame
{
	public class GrateController : MonoBehaviour
	{
		public enum grateType
		{
			glass,
			steel
		}

		public grateType grateMaterial;

		public int grateLength;
		public GameObject grateTile;

		void Start()
		{
			for (int i = 0; i < grateLength; i++)
			{
				GameObject temp = Instantiate(grateTile);
				temp.transform.SetParent(transform, false);
				// Tiles are placed 2 units apart starting at the grate, where its collider is.
				temp.transform.localPosition = new Vector2(2 * i, temp.transform.localPosition.y);
			}

			// Each tile adds 2 to the width; for 4 tiles the box is 8 by 2.25, with its centre
			// offset 1 on x.
			GetComponent<BoxCollider2D>().size = new Vector2(grateLength * 2, 2.25f);
			GetComponent<BoxCollider2D>().offset = new Vector2(grateLength - 3, 0);
		}

		void Update()
		{

		}

		public void GetDestroyed()
		{
			if (grateMaterial == grateType.glass)
			{
				foreach (Transform child in transform)
				{
					child.GetComponent<Animator>().SetTrigger("isBroken");
					// Each tile is destroyed after the length of its animator's current state plus
					// 0.8 s.
					Destroy(child.gameObject, child.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + 0.8f);

				}
			}
			// This runs for both materials, so a steel grate also stops colliding, though its
			// tiles stay.
			GetComponent<Collider2D>().enabled = false;
		}
	}
}
