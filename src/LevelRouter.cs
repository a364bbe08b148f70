using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
    /// <summary>
    /// An asset that lists the world levels
    /// </summary>
    [CreateAssetMenu]
    public class LevelRouter : ScriptableObject
    {
        /// <summary>
        /// Nothing shown reads this list; LevelManager moves between levels by scene path instead.
        /// </summary>
        public List<LevelData> levels;
    }
}
