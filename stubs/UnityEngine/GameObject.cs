// Stand-in for Unity's UnityEngine.GameObject: name, tag, active state, components and the scene-wide lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        Transform transformValue;

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.owner = this;
            components.Add(transformValue);
            Host.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return transformValue; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive && !activeInHierarchy) Host.DeactivateTree(this);
            else if (!wasActive && activeInHierarchy) Host.WakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.owner = this;
            components.Add(c);
            Host.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (c.GetType().Name == type && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(transformValue, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>A name with '/' is a path: a root object's name, then its children's.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.Objects())
            {
                if (!go.activeInHierarchy) continue;
                int cut = name.IndexOf('/');
                if (cut >= 0)
                {
                    if (go.transform.parent != null || go.name != name.Substring(0, cut)) continue;
                    Transform found = go.transform.Find(name.Substring(cut + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Host.Objects())
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
