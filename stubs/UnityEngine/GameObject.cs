// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable in the engine's
// order), the scene's root objects and the searches by type and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // the root objects of the loaded scene and of the DontDestroyOnLoad scene, in creation order
        internal static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active;

        /// <summary>
        /// Any string is accepted as a tag here, and FindGameObjectWithTag gives null when no
        /// object has it; Unity throws when an undefined tag is set or searched for.
        /// </summary>
        public string tag = "Untagged";
        public bool isStatic { get; set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            roots.Add(this);
            AddComponentInternal(typeof(Transform));
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) EngineLoop.Activate(this);
            else if (was && !activeInHierarchy) Deactivated();
        }

        internal void Deactivated()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.HierarchyDeactivated();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.active) child.gameObject.Deactivated();
            }
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            if (activeInHierarchy) EngineLoop.Activate(this);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponentInternal(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null) AddComponentInternal(req.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            InitSerializedFields(c);
            // Here any added Transform, plain or derived, replaces the current one; Unity lets a
            // RectTransform do so but refuses to add a second plain Transform.
            if (c is Transform t && components.Count > 0)
            {
                // a RectTransform replaces the plain one, as on a UI object
                Transform old = transform;
                components[0] = t;
                t.TakeOver(old);
                return t;
            }
            components.Add(c);
            return c;
        }

        // as the engine's serializer does, a serialized field of a list, array or [Serializable] class
        // type is never null
        static void InitSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(c) != null || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)
                             || ft.IsClass && !ft.IsAbstract && ft.IsSerializable && ft.Assembly != typeof(object).Assembly
                             && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
            }
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Parents that are inactive are searched too; Unity's GetComponentInParent without
        /// includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public bool CompareTag(string value) { return tag == value; }

        public static GameObject FindGameObjectWithTag(string tag) { return AllActive().FirstOrDefault(g => g.tag == tag); }

        // every object that is active in the hierarchy, depth first in creation order
        internal static IEnumerable<GameObject> AllActive()
        {
            return All().Where(g => g.activeInHierarchy);
        }

        internal static IEnumerable<GameObject> All()
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in Subtree(root)) yield return go;
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Subtree(child.gameObject)) yield return g;
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivated();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.Skip(1).ToArray()) c.DestroyNow();
            transform.SetParent(null, false);
            roots.Remove(this);
            destroyed = true;
            transform.destroyed = true;
        }
    }
}
