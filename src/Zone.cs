/*
 * Entity component that requires and exposes a 2D box collider.
 */
using UnityEngine;

namespace BatGame
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class Zone : Entity
    {
        public BoxCollider2D coll;
    }
}
