/*
 * Drives a stray bat that, once SwarmPool adopts it, is pulled toward its swarm slot every fixed
 * step. If it falls beyond maxDistance of the "Bat" object, its collider is disabled until it sits
 * on the slot again. Start also picks an animator trigger from batName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace BatGame
{
    public class SwarmBat : Entity
    {
        public float maxDistance;

        GameObject player;
        Collider2D collid;

        public string batName;

        [HideInInspector] public bool inSwarm = false;
        bool isLost = false;

        private void Start()
        {
            player = GameObject.Find("Bat");
            collid = GetComponent<Collider2D>();
            AssignColor();

        }

        private void FixedUpdate()
        {
            if (inSwarm)
            {
                CheckPosition();
                float distance = Vector3.Distance(transform.position, player.transform.position);
                // Each fixed step that finds the bat out of range starts another ResetPosition
                // run.
                if (distance > maxDistance)
                {
                    isLost = true;
                    StartCoroutine(ResetPosition());
                }
            }
        }

        void CheckPosition()
        {
            // Moves at most 0.1 units per fixed step, about 5 units a second at a 0.02 step.
            transform.position = Vector3.MoveTowards(transform.position, transform.parent.position, 0.1f);
        }

        IEnumerator ResetPosition()
        {
            while (isLost)
            {

                collid.enabled = false;
                // MoveTowards lands exactly on its target once within range, and Unity's Vector3
                // equality is approximate, so the loop ends once CheckPosition has closed the gap.
                if (transform.position == transform.parent.position)
                {
                    isLost = !isLost;
                }
                yield return new WaitForEndOfFrame();
            }
            collid.enabled = true;
        }

        void AssignColor()
        {
            // Names other than these two leave the animator in its default state.
            switch(batName)
            {
                case "JSB":

                    GetComponentInChildren<Animator>().SetTrigger("isJohann");
                    break;
                case "Baseballbat":
                    GetComponentInChildren<Animator>().SetTrigger("isBaseball");
                    break;

            }
        }
    }
}
