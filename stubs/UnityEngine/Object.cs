// Stand-in for Unity's engine (UnityEngine): Object base class with null semantics for destroyed
// objects, Instantiate as a deep copy of a GameObject hierarchy, Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Cloner.Clone(go, out _);
            if (original is Component c)
            {
                GameObject copy = Cloner.Clone(c.gameObject, out Dictionary<object, object> map);
                return (Object)map[c];
            }
            // Objects other than GameObjects and Components throw here, whereas Unity's
            // Instantiate also copies other Object kinds such as ScriptableObjects.
            throw new ArgumentException("Instantiate supports GameObjects and Components only.");
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            Transform t = go.transform;
            while (t.parentTransform != null) t = t.parentTransform;
            t.gameObject.dontDestroyOnLoad = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // Copies a GameObject hierarchy: every component field is copied; references to objects of the
    // copied hierarchy are remapped to their copies; arrays, lists and [Serializable] classes are
    // copied deeply; [NonSerialized] fields keep the values the new component starts with.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject Clone(GameObject original, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Engine.suspend++;
            try
            {
                root = CopyObject(original, null, map, pairs);
                root.name = original.name + "(Clone)";
                root.transform.localPositionValue = original.transform.position;
                foreach (var p in pairs)
                    foreach (FieldInfo f in Fields(p.Key.GetType()))
                        f.SetValue(p.Value, Convert(f.GetValue(p.Key), map));
            }
            finally { Engine.suspend--; }
            Engine.Sync(root);
            return root;
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelfValue;
            Transform t = go.transform;
            t.localPositionValue = src.transform.localPositionValue;
            t.localScaleValue = src.transform.localScaleValue;
            if (parent != null) t.Attach(parent);
            map[src] = go;
            map[src.transform] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.children)
                CopyObject(child.gameObject, t, map, pairs);
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        static object Convert(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate || value is Type) return value;
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Convert(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(Convert(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is IEnumerable))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                foreach (FieldInfo f in Fields(type)) f.SetValue(copy, Convert(f.GetValue(value), map));
                return copy;
            }
            // Any other reference, such as a dictionary or an instance of a class without
            // Serializable, is handed to the copy as the same object the original holds. Unity
            // instead skips fields of types it cannot serialize, so the copy keeps the value it
            // started with.
            return value;
        }
    }
}
