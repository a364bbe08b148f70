/*
 * A bat the player can talk to. While a "Bat"-tagged collider is inside its trigger, pressing
 * Space hands its lines, speaker order, names and sprites to the DialogueDisplay on the
 * "DialogueUI" object and starts the conversation. The used flag lets this happen only once per
 * entity. On Start it hides its button prompt and picks an animator look from batName.
 */
using System.Collections.Generic;
using UnityEngine;
using BatGame;

namespace BatGame
{
	public class DialogueEntity : MonoBehaviour
	{
		#region Variables 
		public string batName;
		public List<int> lines = new List<int>();
		public List<int> charOrder = new List<int>();
		public string charOneName;
		public string charTwoName;
		public Sprite charOneSprite;
		public Sprite charTwoSprite;

		private DialogueDisplay dd;
		private SpriteRenderer buttonIndicator;
		private bool canInteract = false;
		private bool used = false;
		#endregion
		#region Awake / Start / Update
		void Start()
		{
			dd = GameObject.Find("DialogueUI").GetComponent<DialogueDisplay>();
			buttonIndicator = transform.FindChild("buttonIndicator").gameObject.GetComponent<SpriteRenderer>();
			buttonIndicator.enabled = false;
			AssignColor();
		}
		void Update()
		{
			// DialogueDisplay reads the same key, but its canProgress stays false until the first
			// line has been typed, so this press does not also skip that line.
			if (Input.GetKeyDown(KeyCode.Space) && canInteract && !used)
			{
				TriggerDialogue();
			}
		}
		#endregion
		#region External API
		public void TriggerDialogue()
		{
			used = true;
			buttonIndicator.enabled = false;
			// The lists are handed over by reference, so once the conversation ends this entity's
			// lists are empty too.
			dd.lines = lines;
			dd.charOrder = charOrder;
			dd.charOneName = charOneName;
			dd.charTwoName = charTwoName;
			dd.charOneSprite = charOneSprite;
			dd.charTwoSprite = charTwoSprite;

			dd.StartDialogue();
		}
		#endregion
		#region Package methods
		#endregion
		#region Private Helpers

		void AssignColor()
		{
			// Any other name leaves the animator in its default state.
			switch(batName)
			{
				case "JSB":
					GetComponentInChildren<Animator>().SetTrigger("isJohann");
					break;
				case "Baseballbat":
					GetComponentInChildren<Animator>().SetTrigger("isBaseball");
					break;
				case "Other":
					GetComponentInChildren<Animator>().SetTrigger("isOther");
					break;
			}
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (other.tag == "Bat")
			{
				canInteract = true;
				buttonIndicator.enabled = true;
			}
		}

		void OnTriggerExit2D(Collider2D other)
		{
			if (other.tag == "Bat")
			{
				// Leaving the trigger only hides the prompt; a conversation that is already
				// running carries on.
				canInteract = false;
				buttonIndicator.enabled = false;
			}
		}
		#endregion
	}
}
