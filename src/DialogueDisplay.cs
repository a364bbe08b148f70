/*
 * Shows a conversation between two characters. lines holds line numbers into the text handler, and
 * charOrder says who speaks each line: 1 for the first character, anything else for the second.
 * StartDialogue opens the box, shows the first speaker and starts SetLine, which clears the text,
 * types the line over two seconds and only then lets Space advance. Next removes the head of both
 * lists together, so they must stay the same length, and it hides the box once none are left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BatGame
{
	public class DialogueDisplay : MonoBehaviour
	{
		#region Variables 
		public Image charOne;
		public Image charTwo;
		public GameObject dialogueBox;
		public Text charNameText;
		public Text dialogueText;
		public Image indicator;

		[HideInInspector]
		public string charOneName;
		[HideInInspector]
		public string charTwoName;
		[HideInInspector]
		public Sprite charOneSprite;
		[HideInInspector]
		public Sprite charTwoSprite;

		/// <summary>
		/// Set true only after a line finishes typing, and cleared on Space, so one press advances
		/// just one line.
		/// </summary>
		private bool canProgress = false;

		[HideInInspector]
		public List<int> lines = new List<int>();
		[HideInInspector]
		public List<int> charOrder = new List<int>();
		#endregion
		#region Awake / Start / Update
		void Start()
		{
			dialogueBox.SetActive(false);
		}
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Space) && canProgress)
			{
				canProgress = false;
				Next();
			}
		}
		#endregion
		#region External API 
		public void StartDialogue()
		{
			dialogueBox.SetActive(true);
			SwitchCharacter();
			SetupImages();
			StartingLine();
		}
		#endregion
		#region Package methods
		#endregion
		#region Private Helpers
		void StartingLine()
		{
			StartCoroutine(SetLine());
		}

		void SetupImages()
		{
			charOne.sprite = charOneSprite;
			charTwo.sprite = charTwoSprite;
			Vector3 flip = charTwo.transform.localScale;
			// Mirrored once: x negative, its size kept, however many dialogues run.
			flip.x = -Mathf.Abs(flip.x);
			charTwo.transform.localScale = flip;
		}

		void SwitchCharacter()
		{
			if(charOrder[0] == 1)
			{
				charOne.enabled = true;
				charTwo.enabled = false;
				charNameText.text = charOneName;
			} else
			{
				charTwo.enabled = true;
				charOne.enabled = false;
				charNameText.text = charTwoName;
			}
		}

		void Next()
		{
			// The line just shown is dropped, so lines[0] is always the current line.
			lines.RemoveAt(0);
			charOrder.RemoveAt(0);

			if (lines.Count > 0)
			{
				SwitchCharacter();
				StartCoroutine(SetLine());
			}
			else if (lines.Count == 0)
			{
				dialogueBox.SetActive(false);
			}
		}


		IEnumerator SetLine()
		{
			indicator.enabled = false;
			// The old text tweens away over 0.3 s, and the wait lets that finish before the new
			// text starts.
			dialogueText.DOText("", 0.3f);
			yield return new WaitForSeconds(0.3f);
			// TxtHandler counts lines from 1.
			dialogueText.DOText(TxtHandler.txt.Dialogue(lines[0]), 2f);
			yield return new WaitForSeconds(2);
			canProgress = true;
			indicator.enabled = true;
		}
		#endregion
	}
}
