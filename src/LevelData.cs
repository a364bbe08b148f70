/*
 * Level asset holding tile ids row by row from the top row, the grid size and the entities.
 */
using UnityEngine;

namespace BatGame
{
    [CreateAssetMenu]
    public class LevelData : ScriptableObject
    {
        public int[] tiles;
        public int width;
        public int height;
        public LevelEntity[] entities;
    }
}
