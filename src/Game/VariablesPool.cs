/*
 * Lets a component expose named GameObjects set in the inspector and look them up by name at run
 * time. VariableEntry is a serializable name and value pair, and GameObjectEntry is its GameObject
 * form used for the inspector array. VariableMap copies entries into a dictionary. VariablesPool
 * fills that map in Awake, so lookups work only after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    [System.Serializable]
    public class VariableEntry<T>
    {
        [SerializeField]
        private string name;

        [SerializeField]
        private T varValue;

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                this.name = value;
            }
        }

        public T Value
        {
            get
            {
                return varValue;
            }

            set
            {
                this.varValue = value;
            }
        }
    }

    public class VariableMap<T>
    {
        private Dictionary<string, T> map;

        public VariableMap()
        {
            map = new Dictionary<string, T>();
        }

        public void Add(VariableEntry<T> entry)
        {
            // A later entry with the same name overwrites an earlier one. The value is read once
            // here, so changing an entry afterwards does not change the map.
            map[entry.Name] = entry.Value;
        }

        public T Get(string name)
        {
            // An unknown name throws KeyNotFoundException; no null is returned.
            return map[name];
        }
    }

    [System.Serializable]
    public class GameObjectEntry : VariableEntry<GameObject>
    {
    }

    public class VariablesPool : MonoBehaviour
    {
        [SerializeField]
        private GameObjectEntry[] gameObjectEntries;

        private VariableMap<GameObject> gameObjectMap;

        private void Awake()
        {
            gameObjectMap = new VariableMap<GameObject>();

            if (gameObjectEntries.Length > 0)
            {
                foreach (GameObjectEntry e in gameObjectEntries)
                {
                    gameObjectMap.Add(e);
                }
            }
        }

        public GameObject GetGameObject(string name)
        {
            return gameObjectMap.Get(name);
        }
    }
}
