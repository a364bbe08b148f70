/*
 * Carryable object. While grabbed, it snaps its handle to the FeetGrab transform every frame. A
 * collision with a layer 10 object makes the Feet object's PickUpController drop it.
 */
using UnityEngine;

namespace BatGame
{
    public class PickUpObject : MonoBehaviour
    {
        public bool isGrabbed = false;
        public Transform handle;
        [HideInInspector]
        public Transform pickupPoint;
        [HideInInspector]
        public int originalLayer;

        void Start()
        {
            pickupPoint = GameObject.Find("FeetGrab").transform;
            // Recorded at start so that PickUpController can restore it after carrying.
            originalLayer = gameObject.layer;
        }

        void Update()
        {
            if (isGrabbed)
            {
                handle.transform.position = pickupPoint.transform.position;
            }
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            if (isGrabbed && other.gameObject.layer == 10)
            {
                GameObject.Find("Feet").GetComponent<PickUpController>().Drop();
   
            }
        }
    }
}
