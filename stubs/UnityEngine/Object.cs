// Stand-in for UnityEngine (Unity engine core): Object with Unity-null, Destroy and Instantiate as a deep copy, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = string.Empty;
        internal volatile bool _destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Takes effect at the end of the frame; safe to call from any thread (PoolManager's finalizer).
        public static void Destroy(Object obj) { Host.QueueDestroy(obj); }
        /// <summary>
        /// Does nothing here; Unity marks the object so it is kept when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, true, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, true, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, true, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, true, position, rotation); }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject sourceRoot = original as GameObject;
            if (sourceRoot == null && original is Component)
            {
                sourceRoot = ((Component)original).gameObject;
            }
            if (sourceRoot == null)
            {
                Object asset = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(original.GetType());
                CopyFields(original, asset, typeof(object), map, 0);
                asset._destroyed = false;
                asset.name = original.name + "(Clone)";
                return asset;
            }
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(sourceRoot, map, sources);
            foreach (Component source in sources)
            {
                if (source is Transform)
                {
                    ((Transform)map[source]).CopyPose((Transform)source);
                    continue;
                }
                if (source is Behaviour)
                {
                    ((Behaviour)map[source])._enabled = ((Behaviour)source)._enabled;
                }
                Type stop = source is MonoBehaviour ? typeof(MonoBehaviour) : source is Behaviour ? typeof(Behaviour) : typeof(Component);
                CopyFields(source, map[source], stop, map, 0);
            }
            root.name = sourceRoot.name + "(Clone)";
            // Awake and OnEnable come once the copy is placed.
            bool active = root._activeSelf;
            root._activeSelf = false;
            if (!ReferenceEquals(parent, null))
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root._activeSelf = active;
            Host.RefreshTree(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            foreach (Component c in source._components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.AttachComponent(cc);
                }
                map[c] = cc;
                sources.Add(c);
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, sources);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        // Unity copies the serialized fields of scripts (public or [SerializeField]); the engine's own types
        // keep all their state. References into the copied tree point at the copies.
        private static void CopyFields(object source, object target, Type stop, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || IsNotSerialized(f) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)))
                    {
                        continue;
                    }
                    if (engine && f.Name == "_destroyed")
                    {
                        continue;
                    }
                    object value;
                    if (CopyValue(f.GetValue(source), engine, map, depth, out value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static bool CopyValue(object value, bool engine, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            // A null in a script's field of a serializable class stays null in the copy here;
            // Unity's serializer gives such a field a new default instance instead of null.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                copy = mapped;
                return true;
            }
            if (value is Object || value is Delegate)
            {
                return engine || value is Object;
            }
            // Beyond this depth, counting a script's own fields as depth 0, the field keeps
            // whatever the new instance was built with; Unity's serializer goes down to a depth
            // limit of 10.
            if (depth > 7)
            {
                return false;
            }
            Type type = value.GetType();
            if (value is Array)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    CopyValue(source.GetValue(i), engine, map, depth + 1, out element);
                    array.SetValue(element, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element;
                    CopyValue(item, engine, map, depth + 1, out element);
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (engine && value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    dictionary[e.Key] = e.Value;
                }
                copy = dictionary;
                return true;
            }
            if (IsSerializable(type) && !(value is IEnumerable))
            {
                object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, instance, typeof(object), map, depth + 1);
                copy = instance;
                return true;
            }
            return engine;
        }

#pragma warning disable SYSLIB0050
        private static bool IsNotSerialized(FieldInfo f) { return f.IsNotSerialized; }
        private static bool IsSerializable(Type type) { return type.IsSerializable; }
#pragma warning restore SYSLIB0050
    }
}
