/*
 * Editor-created asset that maps integer ids to named prefabs; Tilemap.AddEntities looks each
 * level entity up here before instantiating it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BatGame
{
    [CreateAssetMenu]
    public class EntityLibrary : ScriptableObject
    {
        [System.Serializable]
        public struct EntityInfo
        {
            public string name;
            public int id;
            public GameObject prefab;
        }

        public List<EntityInfo> entities;

        public EntityInfo GetEntity(int id)
        {
            // Find returns a default EntityInfo when no id matches, so its prefab is then null.
            return entities.Find(d => d.id == id);
        }
    }
}
