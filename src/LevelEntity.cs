/*
 * Serializable record of an entity's id, position, single-angle rotation and scale.
 */
using System;
using UnityEngine;

namespace BatGame
{
    [Serializable]
    public struct LevelEntity
    {
        public int id;
        public Vector3 position;
        public float rotation;
        public Vector3 scale;
    }
}
