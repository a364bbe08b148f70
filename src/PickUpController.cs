/*
 * Lets the player grab and drop an object with the PickUp button. Trigger events track which
 * tagged object is in reach. PickUp marks it grabbed and moves it and its first child to layer 12.
 * DropObject restores the layer the object stored for itself. canDrop turns on 0.1 seconds after a
 * grab and off 0.1 seconds after a drop, so one press does not both grab and drop. Drop lets other
 * scripts force a release.
 */
using UnityEngine;
using System.Collections;

namespace BatGame
{
    public class PickUpController : MonoBehaviour
    {
        public GameObject objectInReach;
        public GameObject carriedObject;
        public bool canGrab = false;
        bool canDrop = false;
        private PlayerController pc;


        void Start()
        {
            // The PlayerController is on this object's grandparent and supplies the animator that
            // shows carrying.
            pc = this.transform.parent.transform.parent.GetComponent<PlayerController>();
        }

        void FixedUpdate()
        {
            // Grabbing needs an object in reach, and it is blocked while a carry is active or in
            // its release delay.
            if (canGrab && !canDrop)
            {
                if (Input.GetButtonDown("PickUp"))
                {
                    StartCoroutine(PickUp());
                }
            }
            if (canDrop)
            {
                if (carriedObject != null)
                {
                    if (Input.GetButtonDown("PickUp"))
                    {
                        Debug.Log(canDrop);
                        StartCoroutine(DropObject());
                    }
                }
            }

        }

        IEnumerator PickUp()
        {
            objectInReach.GetComponent<PickUpObject>().isGrabbed = true;
            objectInReach.layer = 12;
            objectInReach.transform.GetChild(0).gameObject.layer = 12;
            pc.playerAnim.SetBool("isCarrying", true);
            carriedObject = objectInReach;
            yield return new WaitForSeconds(0.1f);
            canDrop = true;
        }

        public void Drop()
        {
            StartCoroutine(DropObject());
        }

        IEnumerator DropObject()
        {
            // Clearing isGrabbed stops PickUpObject from moving its handle to the grab point.
            carriedObject.GetComponent<PickUpObject>().isGrabbed = false;
            pc.playerAnim.SetBool("isCarrying", false);
            carriedObject.layer = carriedObject.GetComponent<PickUpObject>().originalLayer;
            carriedObject.transform.GetChild(0).gameObject.layer = carriedObject.GetComponent<PickUpObject>().originalLayer;
            carriedObject = null;

            yield return new WaitForSeconds(0.1f);
            canDrop = false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "PickUp")
            {
                canGrab = true;
                // The tagged trigger is on a child of the pickup, so its parent is the object that
                // gets carried.
                objectInReach = other.gameObject.transform.parent.gameObject;
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "PickUp")
            {
                canGrab = false;
                // Leaving any PickUp trigger clears reach, even when it is not the object stored
                // here.
                objectInReach = null;
            }
        }

    }
}
