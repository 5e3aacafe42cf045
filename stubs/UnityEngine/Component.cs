// Stand-in for Unity's engine (UnityEngine): Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;
        [NonSerialized] internal bool awoken;   // Awake has been called
        [NonSerialized] internal bool live;     // OnEnable called and OnDisable not since
        [NonSerialized] internal bool started;

        public GameObject gameObject { get => gameObjectValue; internal set => gameObjectValue = value; }
        public Transform transform => gameObjectValue.transform;
        public override string name { get => gameObjectValue.name; set => gameObjectValue.name = value; }
        public string tag { get => gameObjectValue.tag; set => gameObjectValue.tag = value; }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectValue.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectValue.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectValue.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObjectValue.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObjectValue != null) Engine.SyncOne(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (destroyed || !gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.StartCoroutine(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.Stop();
            coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal bool Ready
        {
            get
            {
                // Only an unfinished Coroutine or an AsyncOperation that is not done holds the
                // coroutine back. Any other yielded value lets it resume on the next frame,
                // whereas Unity makes WaitForSeconds wait for its time and WaitForEndOfFrame wait
                // for the end of the frame.
                switch (waitFor)
                {
                    case Coroutine c: return c.done;
                    case AsyncOperation op: return op.isDone;
                    default: return true;
                }
            }
        }

        // Runs until the next yield; a yielded IEnumerator runs nested, at once.
        internal void Step()
        {
            waitFor = null;
            while (!done)
            {
                if (stack.Count == 0) { done = true; break; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Stop();
                    break;
                }
                if (done) break;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = y;
                return;
            }
            owner.coroutines.Remove(this);
            Engine.CoroutineDone(this);
        }
    }
}
