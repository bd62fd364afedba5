/*
 * Abstract MonoBehaviour base that declares Unity's message methods as protected virtual no-ops,
 * so subclasses extend them with override.
 */
using UnityEngine;
namespace Core {
    public abstract class BaseBehaviour : MonoBehaviour {
        protected BaseBehaviour() {}
        protected virtual void Awake() {}
        protected virtual void OnEnable() {}
        protected virtual void Start() {}
        protected virtual void OnDisable() {}
        protected virtual void OnDestroy() {}
        public virtual bool IsActive() { return this.enabled && this.isActiveAndEnabled && this.gameObject.activeInHierarchy; }
        protected virtual void OnValidate() {}
        protected virtual void Reset() {}
        protected virtual void OnBeforeTransformParentChanged() {}
        protected virtual void OnTransformParentChanged() {}
        protected virtual void OnDidApplyAnimationProperties() {}
        /// <summary>
        /// Unity's overloaded equality reports a destroyed object as equal to null, so this returns
        /// true after destruction.
        /// </summary>
        public bool IsDestroyed() { return this == null; }
    }
}
