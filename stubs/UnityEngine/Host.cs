// Stand-in for UnityEngine (Unity engine core): the stand-in's own host API (not Unity API): paths, prefabs, input queue and
// the frame loop that calls the scripts' messages (Awake, OnEnable, Start, Update, coroutines, Invoke, OnGUI, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
        }

        private static readonly object _outputLock = new object();
        private static readonly object _destroyLock = new object();
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Animator> _animators = new List<Animator>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static List<string> _guiQueued = new List<string>();
        private static List<string> _guiActive = new List<string>();

        public static TextWriter Output { get; set; } = Console.Out;

        // The device's language code as its Android plugin reports it (null when it reports none).
        public static string DeviceLanguageCode { get; set; }

        public static event Action OnFrame;

        public static void Notice(string line)
        {
            lock (_outputLock)
            {
                Output.WriteLine(line);
                Output.Flush();
            }
        }

        public static void SetPaths(string resourcesRoot, string persistentDataPath, string streamingAssetsPath)
        {
            Resources._root = resourcesRoot;
            Application._persistentDataPath = persistentDataPath;
            Application._streamingAssetsPath = streamingAssetsPath;
            Application._dataPath = Path.GetDirectoryName(Path.GetFullPath(streamingAssetsPath));
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Unload();
        }

        // The object becomes an asset: out of the scene, no more messages; Resources.Load(path) returns it.
        public static void RegisterPrefab(string path, Object prefab)
        {
            Resources._registered[path] = prefab;
            GameObject go = prefab as GameObject;
            if (go != null && !go._isPrefab)
            {
                go._isPrefab = true;
                RefreshTree(go);
                List<Component> components = new List<Component>();
                CollectTree(go, components);
                foreach (Component c in components)
                {
                    _gameObjects.Remove(c.gameObject);
                    _behaviours.Remove(c as MonoBehaviour);
                }
            }
        }

        // An empty or null name is the default state's clip, which starts each time the animator is enabled.
        public static void AddAnimationEvent(Animator animator, string triggerOrState, float time, string methodName)
        {
            animator.AddClipEvent(triggerOrState ?? string.Empty, time, methodName);
        }

        public static IEnumerable<GameObject> AllGameObjects
        {
            get { return _gameObjects.FindAll(go => !go._destroyed); }
        }

        public static void QueueTap() { Input.Queue(true, KeyCode.None); }
        public static void QueueKey(KeyCode key) { Input.Queue(false, key); }
        public static void QueueGuiClick(string label) { _guiQueued.Add(label); }
        public static bool ConsumeGuiClick(string label) { return _guiActive.Remove(label); }

        public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void SendApplicationFocus(bool focused) { Broadcast("OnApplicationFocus", focused); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 30f - 0.0001f);
            for (int i = 0; i < frames; i++)
            {
                Step(1f / 30f);
            }
        }

        // `input` runs inside the frame after its Start pass, as Unity's event system delivers a click.
        public static void Step(float deltaTime, Action input = null)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            _guiActive = _guiQueued;
            _guiQueued = new List<string>();
            if (OnFrame != null)
            {
                foreach (Action handler in OnFrame.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            MonoBehaviour[] behaviours = _behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._live && !mb._started)
                {
                    mb._started = true;
                    object result = SendMessage(mb, "Start", null);
                    if (result is IEnumerator && mb._live)
                    {
                        StartCoroutine(mb, (IEnumerator)result);
                    }
                }
            }
            if (input != null)
            {
                input();
            }
            while (Time._fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                Broadcast(behaviours, "FixedUpdate", null);
            }
            // A behaviour switched on during this pass gets its first Update next frame, as in Unity.
            Broadcast(Array.FindAll(behaviours, mb => mb._live && mb._started), "Update", null);
            RunInvokes();
            RunCoroutines();
            foreach (Animator animator in _animators.ToArray())
            {
                if (!animator.Advance(Time.deltaTime))
                {
                    _animators.Remove(animator);
                }
            }
            Broadcast(behaviours, "LateUpdate", null);
            // OnGUI runs once per frame here, while Unity calls it several times per frame, at
            // least for the Layout and Repaint events.
            Broadcast(behaviours, "OnGUI", null);
            _guiActive.Clear();
            ProcessDestroyQueue();
        }

        /// <summary>
        /// This marks every object and registered prefab destroyed without sending OnDisable or
        /// OnDestroy, unlike a Unity scene unload, which sends both.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _gameObjects)
            {
                MarkDestroyed(go);
            }
            foreach (Object registered in Resources._registered.Values)
            {
                if (registered is GameObject)
                {
                    MarkDestroyed((GameObject)registered);
                }
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _animators.Clear();
            lock (_destroyLock)
            {
                _destroyQueue.Clear();
            }
            _guiQueued.Clear();
            _guiActive.Clear();
            Resources.Clear();
            Input.Clear();
            Time.Clear();
            DeviceLanguageCode = null;
            PlayerPrefs.Unload();
            DG.Tweening.DOTween.KillAll();
        }

        internal static void Register(GameObject go) { _gameObjects.Add(go); }
        internal static void Register(MonoBehaviour mb) { _behaviours.Add(mb); }

        internal static void Register(Animator animator)
        {
            if (!_animators.Contains(animator))
            {
                _animators.Add(animator);
            }
        }

        // Brings a behaviour in line with its object's state: Awake on first activation, then OnEnable / OnDisable.
        internal static void Refresh(Behaviour b)
        {
            if (b._destroyed || b._gameObject == null)
            {
                return;
            }
            GameObject go = b._gameObject;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && !mb._awoken && go.activeInHierarchy)
            {
                mb._awoken = true;
                SendMessage(mb, "Awake", null);
                if (b._destroyed)
                {
                    return;
                }
            }
            bool live = b._enabled && go.activeInHierarchy;
            if (live == b._live)
            {
                return;
            }
            b._live = live;
            if (mb != null)
            {
                SendMessage(mb, live ? "OnEnable" : "OnDisable", null);
                if (!live && !go.activeInHierarchy)
                {
                    StopCoroutines(mb);
                }
            }
            b.OnLiveChanged(live);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is Behaviour)
                {
                    Refresh((Behaviour)c);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        // Finds a method by name on the object's class or its bases, whatever its access.
        private static MethodInfo FindMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            lock (_methods)
            {
                if (_methods.TryGetValue(key, out method))
                {
                    return method;
                }
            }
            for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        method = m;
                        break;
                    }
                }
            }
            lock (_methods)
            {
                _methods[key] = method;
            }
            return method;
        }

        private static object SendMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            return method != null ? Call(mb, method, arg) : null;
        }

        private static object Call(MonoBehaviour mb, MethodInfo method, object arg)
        {
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, mb);
            }
            return null;
        }

        // SendMessage, Invoke and animation events: true when the method exists.
        internal static bool CallMethod(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            if (method == null)
            {
                return false;
            }
            Call(mb, method, arg);
            return true;
        }

        private static void Broadcast(string name, object arg)
        {
            Broadcast(_behaviours.ToArray(), name, arg);
        }

        private static void Broadcast(MonoBehaviour[] behaviours, string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._live && mb._started)
                {
                    SendMessage(mb, name, arg);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            StepCoroutine(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (ReferenceEquals(c._owner, owner))
                {
                    c._done = true;
                }
            }
        }

        private static void StepCoroutine(Coroutine c)
        {
            c._lastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = c._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, c._owner);
                more = false;
            }
            if (!more || c._done)
            {
                c._done = true;
                return;
            }
            object current = c._routine.Current;
            c._wait = current;
            if (current is WaitForSeconds)
            {
                c._resumeTime = Time.time + ((WaitForSeconds)current)._seconds;
            }
            else if (current is IEnumerator && !(current is CustomYieldInstruction))
            {
                c._wait = StartCoroutine(c._owner, (IEnumerator)current);
            }
        }

        private static bool IsWaiting(Coroutine c)
        {
            object wait = c._wait;
            if (c._lastStepFrame == Time.frameCount)
            {
                return true;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time < c._resumeTime;
            }
            if (wait is Coroutine)
            {
                return !((Coroutine)wait)._done;
            }
            if (wait is CustomYieldInstruction)
            {
                return ((CustomYieldInstruction)wait).keepWaiting;
            }
            if (wait is AsyncOperation)
            {
                return !((AsyncOperation)wait).isDone;
            }
            return false;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done)
                {
                    continue;
                }
                if (c._owner._destroyed)
                {
                    c._done = true;
                    continue;
                }
                if (!IsWaiting(c))
                {
                    StepCoroutine(c);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            _invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + time });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Due > Time.time || !_invokes.Contains(e))
                {
                    continue;
                }
                _invokes.Remove(e);
                if (e.Target._destroyed)
                {
                    continue;
                }
                if (!CallMethod(e.Target, e.Method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            lock (_destroyLock)
            {
                _destroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroyQueue()
        {
            List<Object> due;
            lock (_destroyLock)
            {
                due = new List<Object>(_destroyQueue);
                _destroyQueue.Clear();
            }
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
            _gameObjects.RemoveAll(go => go._destroyed || go._isPrefab);
            _behaviours.RemoveAll(mb => mb._destroyed);
            _invokes.RemoveAll(e => e.Target._destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            List<Component> components = new List<Component>();
            if (go != null)
            {
                CollectTree(go, components);
            }
            else if (component != null)
            {
                components.Add(component);
            }
            foreach (Component c in components)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b._live)
                {
                    b._live = false;
                    if (b is MonoBehaviour)
                    {
                        SendMessage((MonoBehaviour)b, "OnDisable", null);
                    }
                    b.OnLiveChanged(false);
                }
            }
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb._awoken)
                {
                    SendMessage(mb, "OnDestroy", null);
                }
            }
            if (go != null)
            {
                Transform t = go.transform;
                if (t._parent != null)
                {
                    t._parent._children.Remove(t);
                    t._parent = null;
                }
                MarkDestroyed(go);
            }
            else if (component != null)
            {
                component._gameObject._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<Component> components)
        {
            components.AddRange(go._components);
            foreach (Transform child in go.transform._children)
            {
                CollectTree(child.gameObject, components);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
            {
                c._destroyed = true;
                if (c is Behaviour)
                {
                    ((Behaviour)c)._live = false;
                }
            }
            foreach (Transform child in go.transform._children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }
}
