// Replacement for PoolManager's SpawnPool (with the project's Spwaned list): Spawn(name) hands
// out an instance of the view of that name under the pool, reusing a despawned one when it can.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        readonly List<Transform> _spawned = new List<Transform>();
        readonly Dictionary<string, List<Transform>> _despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> _prefabOf = new Dictionary<Transform, string>();

        /// The live instances.
        public List<Transform> Spwaned
        {
            get { return _spawned; }
        }

        public Transform Spawn(string prefabName)
        {
            Transform instance = null;
            List<Transform> free;
            if (_despawned.TryGetValue(prefabName, out free))
            {
                free.RemoveAll(t => t == null);
                if (free.Count > 0)
                {
                    instance = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                }
            }
            if (instance == null)
            {
                GameObject prefab = Views.Template(gameObject.name + "/" + prefabName) ?? Views.Template(prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + name + ": no prefab named " + prefabName);
                    return null;
                }
                instance = Instantiate(prefab).transform;
                instance.name = prefabName;
                instance.SetParent(transform, false);
                _prefabOf[instance] = prefabName;
            }
            else
            {
                instance.SetParent(transform, false);
                instance.gameObject.SetActive(true);
            }
            _spawned.Add(instance);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!_spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + name + ": " + instance.name + " was not spawned here");
                return;
            }
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            string prefabName = _prefabOf[instance];
            if (!_despawned.ContainsKey(prefabName))
            {
                _despawned[prefabName] = new List<Transform>();
            }
            _despawned[prefabName].Add(instance);
        }
    }
}
