using System;
using UnityEngine;

namespace BatGame
{
    /// <summary>
    /// The numeric values are kept in saved tile data, so they should stay fixed.
    /// </summary>
    public enum TileCollisionType
    {
        None = 0,
        Solid = 1,
        DiagonalBottomRight = 2,
        DiagonalBottomLeft = 3,
        DiagonalTopRight = 4,
        DiagonalTopLeft = 5,
    }

	[Serializable]
    public struct TileMetadata
    {
        public string name;
        public int id;
        public TileCollisionType collisionType;
    }
}
