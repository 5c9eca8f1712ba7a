/*
 * Base for MonoBehaviour singletons. Instance returns the stored component, else finds one in the
 * scene, else creates a GameObject named after T and adds the component. Awake keeps the first
 * instance alive across scene loads and destroys the GameObject of any later duplicate. Derived
 * classes that override Awake need to call base.Awake to keep this behaviour.
 */
using UnityEngine;

namespace Garroza.Tiptoi.Common
{
    public class UnitySingleton<T> : MonoBehaviour where T : Component
    {
        private static T _instance;
        private static readonly object _lock = new object();

        protected UnitySingleton()
        {
        }

        public static T Instance
        {
            get
            {
                // The lock serializes lookup and creation so that two callers cannot each create a
                // GameObject.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = FindObjectOfType<T>();
                        if (_instance == null)
                        {
                            GameObject obj = new GameObject();
                            obj.name = typeof(T).Name;
                            _instance = obj.AddComponent<T>();
                        }
                    }

                    return _instance;
                }
            }
        }

        public virtual void Awake()
        {
            if (_instance == null || _instance == this as T)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
