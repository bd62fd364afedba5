/*
 * Holds two singleton patterns. Singleton<T> records the first enabled T as instance; a copy
 * enabled later leaves it unchanged, and only the recorded one clears it on disable, so instance
 * is null until some T is enabled. SingletonObject is set at load time instead: a copy already in
 * the scene is reused, otherwise the "Singletons" prefab from Resources is instantiated.
 */
using UnityEngine;

namespace Core
{
    public abstract class Singleton<T> : BaseBehaviour where T : MonoBehaviour
    {
        static T s_Instance;

        /// <summary> Instance accessor </summary>
        public static T instance
        {
            get { return s_Instance; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Instance == null)
                s_Instance = this as T;
        }

        protected override void OnDisable()
        {
            if (s_Instance == this)
                s_Instance = null;

            base.OnDisable();
        }
    }

    [DisallowMultipleComponent]
    class SingletonObject : BaseBehaviour
    {
        static SingletonObject s_Instance;

        /// <summary> Instance accessor </summary>
        public static SingletonObject instance
        {
            get { return s_Instance; }
        }

        [RuntimeInitializeOnLoadMethod]
        static void OnLoad()
        {
            if (s_Instance == null)
            {
                SingletonObject instance = FindObjectOfType<SingletonObject>();
                if (instance)
                {
                    s_Instance = instance;
                    return;
                }

                var singletons = Resources.Load<GameObject>("Singletons");
                var newComponent = singletons.GetComponent<SingletonObject>();
                // Instantiate creates a scene copy of the loaded prefab, and the rename drops the
                // "(Clone)" suffix Unity adds to it.
                s_Instance = Instantiate(newComponent);
                s_Instance.name = "Singletons";
            }
        }
    }
}
