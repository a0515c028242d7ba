using UnityEngine;

namespace Rooster
{
    public class PrefapUtils
    {
        /// <summary>
        /// Loads the prefab registered under the name; with isInstantiate it is placed in the scene
        /// and the instance is returned.
        /// </summary>
        public static GameObject LoadPrefab(string name, bool isInstantiate)
        {
            GameObject prefab = Resources.Load<GameObject>(name);
            if (isInstantiate)
            {
                return Object.Instantiate(prefab);
            }
            return prefab;
        }
    }
}
