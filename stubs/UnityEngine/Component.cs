// Stand-in for UnityEngine.Component and Behaviour: the link to the GameObject, the component searches
// and the enabled flag.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public bool CompareTag(string value) { return owner.CompareTag(value); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform is silently ignored here; Unity also refuses it, but it logs
            // an error telling the caller to destroy the GameObject instead.
            if (this is Transform) return; // a transform goes with its GameObject only
            if (this is MonoBehaviour mb) mb.Destroyed();
            destroyed = true;
            if (!owner.destroyed) owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !destroyed && gameObject.activeInHierarchy;
    }
}
