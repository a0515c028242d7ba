/*
 * Pools instances per prefab in two static maps: despawned lists each prefab's free instances, and
 * prefabOf records which prefab each instance came from. Spawn hands out the oldest free instance
 * of the prefab, moved and reactivated, or instantiates a new one and records its prefab. Despawn
 * deactivates an instance and files it under that prefab. The maps live for the whole process, so
 * destroyed instances are pruned by Unity's null comparison whenever they are reached.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Rooster
{
    /// <summary>
    /// Reuses instances of a prefab: Despawn deactivates one and the next Spawn of the same prefab
    /// hands it out again. Instances destroyed with their scene are dropped.
    /// </summary>
    public class PoolUtils
    {
        private static Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
        private static Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

        public static Transform Spawn(string name, Vector3 position, Quaternion rotation)
        {
            // Loads by name on each call. The pool key is the loaded prefab's transform, so spawns
            // by name and by transform share a pool only when they reach the same prefab object.
            return Spawn(Resources.Load<GameObject>(name).transform, position, rotation);
        }

        public static T Spawn<T>(string name, Vector3 position, Quaternion rotation) where T : Component
        {
            return Spawn(name, position, rotation).GetComponent<T>();
        }

        public static T Spawn<T>(Transform prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            return Spawn(prefab, position, rotation).GetComponent<T>();
        }

        private static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            if (!despawned.ContainsKey(prefab))
            {
                despawned[prefab] = new List<Transform>();
            }
            List<Transform> free = despawned[prefab];
            // Unity's == treats destroyed objects as null, so instances destroyed with their scene
            // are dropped here rather than handed out.
            free.RemoveAll(t => t == null);
            if (free.Count > 0)
            {
                Transform reused = free[0];
                free.RemoveAt(0);
                // Position and rotation are set before reactivation, so components enabled by
                // SetActive see the new place.
                reused.position = position;
                reused.rotation = rotation;
                reused.gameObject.SetActive(true);
                return reused;
            }

            foreach (Transform gone in prefabOf.Keys.Where(t => t == null).ToList())
            {
                prefabOf.Remove(gone);
            }
            Transform instance = Object.Instantiate(prefab, position, rotation);
            prefabOf[instance] = prefab;
            return instance;
        }

        public static void Despawn(Transform instance)
        {
            // An already inactive instance is left alone, so a second Despawn, or a delayed one
            // after a direct one, does not add it to the free list twice.
            if (!instance.gameObject.activeSelf)
            {
                return;
            }
            instance.gameObject.SetActive(false);
            // The indexer throws KeyNotFoundException for an instance Spawn did not create.
            despawned[prefabOf[instance]].Add(instance);
        }

        /// <summary>
        /// Despawns after the delay, on game time.
        /// </summary>
        public static void Despawn(Transform instance, float delay)
        {
            DOTween.Sequence().AppendInterval(delay).AppendCallback(() => {
                Despawn(instance);
            });
        }
    }
}
