/*
 * Keeps a trigger on the "Bat" object's position and turns "SwarmBat"-tagged strays that enter it
 * into swarm members, one per free swarm point. Joining locks the player's movement for one
 * second, the same time the DOMove tween takes to carry the bat to its slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace BatGame
{
    public class SwarmPool : Entity
    {
        public GameObject[] swarmPoints;

        GameObject player;
        public List<GameObject> swarmBats = new List<GameObject>();
        int currentPoint = 0;
        [HideInInspector] int swarmSize = 0;
        void Start()
        {
            player = GameObject.Find("Bat");

        }

        private void Update()
        {
            transform.position = player.transform.position;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            // A full pool takes no more bats: one too many stays a stray.
            if (other.gameObject.tag == "SwarmBat" && currentPoint < swarmPoints.Length)
            {
                // The lock stops player movement during the tween and is cleared by
                // PlayerUnlocked.
                player.GetComponent<PlayerController>().isLocked = true;
                other.gameObject.transform.parent = swarmPoints[currentPoint].transform;
                other.gameObject.GetComponent<SwarmBat>().inSwarm = true;
                swarmBats.Add(other.gameObject);
                // Retagging keeps a bat already in the swarm from passing the tag check again.
                other.gameObject.tag = "Bat";
                other.gameObject.layer = 12;
                other.gameObject.transform.DOMove(new Vector3(swarmPoints[currentPoint].transform.position.x, swarmPoints[currentPoint].transform.position.y, swarmPoints[currentPoint].transform.position.z), 1);
                
                // Each join uses a new slot.
                currentPoint++;

                Vector3 scaler = other.gameObject.transform.localScale;
                // Facing left shows as a negative x scale on the "Player" child, so the new bat is
                // mirrored to match.
                if (player.transform.FindChild("Player").localScale.x < 0)
                {
                    scaler.x *= -1;
                    other.gameObject.transform.localScale = scaler;
                }
                // Overlapping joins each start their own timer, so the earliest one to finish
                // clears the lock.
                StartCoroutine(PlayerUnlocked());
            }

        }
        IEnumerator PlayerUnlocked()
        {
            yield return new WaitForSeconds(1);
            player.GetComponent<PlayerController>().isLocked = false;
        }


    }
}
