// Stand-in for Unity's engine (UnityEngine): GameObject with components, activity, Find and
// SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject with a component list that starts with the object's own
    /// Transform, added by the constructor. Whether an object counts as active is found by walking
    /// up its parent transforms. Find, the component lookups, AddComponent and SendMessage all work
    /// through that list and the scene roots kept by Engine. A new object that is not built as a
    /// template is registered with Engine as a scene root at once.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool template;
        internal bool dontDestroyOnLoad;
        internal readonly long id;
        Transform transformValue;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            id = ++Engine.objectCounter;
            template = Engine.buildingTemplate > 0;
            transformValue = new Transform();
            transformValue.gameObject = this;
            components.Add(transformValue);
            if (!template) Engine.AddRoot(this);
        }

        public Transform transform => transformValue;
        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parentTransform)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Sync(this);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                Transform t = go.transformValue;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.FindDirect(parts[i]);
                    if (t != null && !t.gameObject.activeSelfValue) t = null;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transformValue.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            foreach (Transform child in transformValue.children)
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public T AddComponent<T>() => (T)(object)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) throw new InvalidOperationException("A GameObject has one Transform.");
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.SyncOne(c);
            return c;
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (destroyed || !activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Message(mb, methodName, value);
        }
    }
}
