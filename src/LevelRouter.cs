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
        /// Entry builds these in order; LevelManager moves between scenes by path instead.
        /// </summary>
        public List<LevelData> levels;
    }
}
