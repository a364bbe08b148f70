using UnityEngine;

namespace BatGame
{
    /// <summary>
    /// Base entity class. Literally jack and shit for you to derive from /shrug
    /// </summary>
    public class Entity : MonoBehaviour
    {
        /// <summary>
        /// Matched against EntityLibrary ids.
        /// </summary>
        public int id;
    }
}
