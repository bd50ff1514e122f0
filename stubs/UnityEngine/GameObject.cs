// Stand-in for UnityEngine (Unity engine core): GameObject with its components, activation and lookups, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        // Set on the root of a registered prefab: an asset, outside the scene.
        internal bool _isPrefab;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            tag = "Untagged";
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Host.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }

        /// <summary>
        /// A destroyed object reads as inactive here, while Unity throws MissingReferenceException
        /// when a destroyed GameObject's members are read.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    GameObject go = t._gameObject;
                    if (!go._activeSelf || go._isPrefab || go._destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active when only the activeSelf flags count (prefabs included).
        internal bool ActiveInTree
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Host.RefreshTree(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
            {
                ReplaceTransform(new RectTransform());
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return _transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            if (component is Behaviour)
            {
                Host.Refresh((Behaviour)component);
            }
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour)
            {
                Host.Register((MonoBehaviour)component);
            }
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement.CopyPose(old);
            replacement._parent = old._parent;
            replacement._children.AddRange(old._children);
            foreach (Transform child in replacement._children)
            {
                child._parent = replacement;
            }
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            }
            _components[0] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c != null ? (T)(object)c : default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Collect(this, false, false, result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            if (includeInactive || ActiveInTree)
            {
                Collect(this, true, includeInactive, result);
            }
        }

        private static void Collect<T>(GameObject go, bool children, bool includeInactive, List<T> result)
        {
            foreach (Component c in go._components)
            {
                if (c is T && !c._destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (Transform child in go._transform._children)
                {
                    if (includeInactive || child._gameObject._activeSelf)
                    {
                        Collect(child._gameObject, true, includeInactive, result);
                    }
                }
            }
        }

        // Animation events: the method is called on every MonoBehaviour of this object that has it, whatever its access.
        internal void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    received |= Host.CallMethod((MonoBehaviour)c, methodName, null);
                }
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + methodName + "' on '" + name + "' has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.AllGameObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.transform._parent == null && go.name == path.Substring(0, slash))
                    {
                        Transform found = go.transform.Find(path.Substring(slash + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag no object uses gives an empty array here; Unity throws a UnityException when the
        /// tag is not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Host.AllGameObjects)
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
