// Stand-in for Unity's Component, Behaviour and MonoBehaviour: component lookups, enabled state, Invoke and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        internal virtual void ResetForClone(GameObject newOwner) { owner = newOwner; destroyed = false; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awoken && owner.activeInHierarchy) Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && owner.activeInHierarchy; } }

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            awoken = started = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            coroutines = new List<Coroutine>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
    }
}
