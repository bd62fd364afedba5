/*
 * Keeps a static list of enabled components for each closed type Observable<T>; each component
 * adds itself after base.OnEnable and removes itself before base.OnDisable.
 */
using System.Collections.Generic;

namespace Core
{
    public abstract class Observable<T> : BaseBehaviour where T : UnityEngine.MonoBehaviour
    {
        private static List<T> s_Items = new List<T>();

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Items.Add(this as T);
        }

        protected override void OnDisable()
        {
            s_Items.Remove(this as T);
            base.OnDisable();
        }
    }
}
