using UnityEngine;

namespace Rooster
{
    /// <summary>
    /// Base of the scene's managers and popups. Instance is the live instance in the loaded scene;
    /// after a scene load the cached one is destroyed and the search runs again.
    /// </summary>
    public class SingletonGame<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
