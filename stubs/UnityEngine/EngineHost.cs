// Stand-in for the Unity engine's player loop and editor host, written from the callers in src/
// and not from Unity's source. Its public members are the host's part, which only the stand-in
// has: start and stop play mode, run one frame, set a serialized field as the Inspector would,
// press and release keys and mouse buttons, create a prefab asset, and read what was drawn.
// The internal members send the messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, Reset, OnValidate) the way Unity sends them, run coroutines and destroy objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// One recorded Gizmos, Debug or Handles drawing: a line, a wire sphere or a label.
    /// </summary>
    public struct Drawing
    {
        public string Kind;
        public Vector3 From;
        public Vector3 To;
        public float Radius;
        public Color Color;
        public string Text;
        public int FontSize;
    }

    public static class EngineHost
    {
        private const BindingFlags METHOD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// Everything drawn through Gizmos, Debug.DrawLine and Handles.Label, in drawing order.
        /// </summary>
        public static readonly List<Drawing> Drawn = new List<Drawing>();

        #region Host part

        /// <summary>
        /// Enters play mode: wakes the objects already in the scenes, then calls every
        /// [RuntimeInitializeOnLoadMethod].
        /// </summary>
        public static void StartPlayMode()
        {
            if (Application.isPlaying)
                return;
            Application.isPlaying = true;
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (go.transform.parent == null && !go._destroyed)
                    Activate(go);
            }
            // Every marked method runs here, after the scene objects wake; the attribute stub
            // takes no load type, whereas Unity's can ask for earlier points such as
            // BeforeSceneLoad.
            foreach (MethodInfo method in RuntimeInitializeMethods())
                method.Invoke(null, null);
        }

        public static void StopPlayMode()
        {
            // Only the flag is cleared: the objects stay and get no OnDisable or OnDestroy,
            // whereas leaving play mode in Unity tears the scenes down and sends both.
            Application.isPlaying = false;
        }

        public static void RunFrame(float deltaTime)
        {
            DestroyPending();
            Time.Advance(deltaTime);
            Input.BeginFrame();
            SceneManager.CompletePending();

            // No FixedUpdate or physics step runs in these frames; Unity calls FixedUpdate zero or
            // more times per frame before Update.
            MonoBehaviour[] behaviours = _behaviours.Where(ShouldReceive).ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && !b._started)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && b._started)
                    Send(b, "Update");
            }
            RunCoroutines(false);
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.isActiveAndEnabled && b._started)
                    Send(b, "LateUpdate");
            }
            RunCoroutines(true);
            DestroyPending();
        }

        /// <summary>
        /// Destroys what Destroy was called on; at the end of a frame, and before the next one for
        /// calls made by the host between frames.
        /// </summary>
        private static void DestroyPending()
        {
            while (_pendingDestroy.Count > 0)
            {
                Object obj = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        /// <summary>
        /// Sets a field as the Inspector or a scene file would, then calls OnValidate.
        /// </summary>
        public static void SetField(Object target, string fieldName, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, METHOD_FLAGS);
                if (field == null)
                    continue;
                if (value is IConvertible && !field.FieldType.IsInstanceOfType(value) && field.FieldType.IsPrimitive)
                    value = Convert.ChangeType(value, field.FieldType);
                field.SetValue(target, value);
                Send(target, "OnValidate");
                return;
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        public static void PressKey(KeyCode key) => Input.Held.Add(key);

        public static void ReleaseKey(KeyCode key) => Input.Held.Remove(key);

        public static void PressMouseButton(int button) => Input.Held.Add(KeyCode.Mouse0 + button);

        public static void ReleaseMouseButton(int button) => Input.Held.Remove(KeyCode.Mouse0 + button);

        /// <summary>
        /// A prefab asset: outside every scene, its components get no messages.
        /// </summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        #endregion

        internal static void Register(GameObject go, bool isPrefab)
        {
            go._isPrefab = isPrefab;
            go._scene = isPrefab ? null : SceneManager.ActiveSceneData;
            _gameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> RootsOf(SceneData scene)
        {
            return _gameObjects.Where(go => !go._destroyed && go.transform.parent == null && go._scene == scene).ToArray();
        }

        private static bool ShouldReceive(MonoBehaviour mb)
        {
            return !mb._destroyed && !mb.gameObject.IsPrefabAsset && (Application.isPlaying || mb.GetType().IsDefined(typeof(ExecuteInEditMode), true));
        }

        internal static void ComponentAdded(Component component)
        {
            if (!(component is MonoBehaviour mb))
                return;
            _behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy)
                Wake(mb);
            if (!Application.isPlaying && !mb.gameObject.IsPrefabAsset)
                Send(mb, "Reset");
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!ShouldReceive(mb))
                return;
            if (!mb._awakened)
            {
                mb._awakened = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>
        /// Wakes the behaviours of the whole hierarchy, gathered before any Awake runs, so an
        /// object that an Awake moves elsewhere still wakes.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (c is MonoBehaviour mb && !mb._destroyed && mb.gameObject.activeInHierarchy)
                    Wake(mb);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform)
                Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.enabled)
                Disable(mb);
            else if (mb._awakened && mb.gameObject.activeInHierarchy)
                Wake(mb);
        }

        /// <summary>
        /// Calls the named method, found on the class or its base classes, private ones included,
        /// with the given arguments; an exception it throws is logged, as Unity does.
        /// </summary>
        internal static bool Send(Object target, string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, args.Length) ?? FindMethod(target.GetType(), methodName, 0);
            if (method == null)
                return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target);
            }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (_methods.TryGetValue((type, name, argCount), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(METHOD_FLAGS).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            _methods[(type, name, argCount)] = found;
            return found;
        }

        #region Destroy and Instantiate

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj)
                return;
            if (immediate)
                DestroyNow(obj);
            else if (!_pendingDestroy.Contains(obj))
                _pendingDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform)
                        DestroyNow(child.gameObject);
                    foreach (Component c in go._components.ToArray())
                        DestroyComponent(c);
                    go.transform.DetachFromParent();
                    go._destroyed = true;
                    _gameObjects.Remove(go);
                    break;
                // Destroying a Transform is ignored without a message; Unity also keeps it but
                // logs an error that the transform cannot be destroyed.
                case Transform _:
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject._components.Remove(component);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb._awakened)
                    Send(mb, "OnDestroy");
                StopCoroutines(mb);
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        internal static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // A null original reaches CloneAsset and throws NullReferenceException, where Unity
            // throws an ArgumentException saying the object to instantiate is null.
            if (source == null)
                return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    SerializedData.CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
                copy.transform.SetParent(parent, false);
            if (hasPose)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour mb)
                    _behaviours.Add(mb);
            }
            if (copy.activeInHierarchy)
                Activate(copy);
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, GameObject parentCopy, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go._activeSelf = source.activeSelf;
            go.tag = source.tag;
            if (parentCopy != null)
                go.transform.SetParent(parentCopy.transform, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = go;
                go._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
                CopyHierarchy(child.gameObject, go, map);
            return go;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            _coroutines.RemoveAll(c => c.Owner == (object)owner);
        }

        private static void Step(Coroutine c)
        {
            while (c.Stack.Count > 0)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.Owner);
                    break;
                }
                if (!_coroutines.Contains(c))
                    return;
                if (!moved)
                {
                    c.Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                // Any other yielded value, a Coroutine included, resumes once a later frame has
                // begun; Unity resumes after a yielded Coroutine only when that coroutine has
                // finished.
                c.Waiting = top.Current;
                c.YieldFrame = Time.frameCount;
                if (top.Current is WaitForSeconds wait)
                    c.ResumeTime = Time.time + wait.Seconds;
                return;
            }
            _coroutines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!_coroutines.Contains(c))
                    continue;
                if (c.Owner._destroyed || !c.Owner.gameObject.activeInHierarchy)
                {
                    _coroutines.Remove(c);
                    continue;
                }
                bool waitsForEnd = c.Waiting is WaitForEndOfFrame;
                if (waitsForEnd != endOfFrame || (!waitsForEnd && c.YieldFrame >= Time.frameCount))
                    continue;
                if (c.Waiting is WaitForSeconds && Time.time < c.ResumeTime)
                    continue;
                Step(c);
            }
        }

        #endregion

        private static IEnumerable<MethodInfo> RuntimeInitializeMethods()
        {
            HashSet<Assembly> seen = new HashSet<Assembly>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            List<MethodInfo> methods = new List<MethodInfo>();
            while (queue.Count > 0)
            {
                Assembly assembly = queue.Dequeue();
                if (IsFrameworkAssembly(assembly.GetName().Name) || !seen.Add(assembly))
                    continue;
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (!IsFrameworkAssembly(reference.Name))
                        queue.Enqueue(Assembly.Load(reference));
                }
                foreach (Type type in assembly.GetTypes())
                {
                    methods.AddRange(type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)));
                }
            }
            return methods;
        }

        private static bool IsFrameworkAssembly(string name)
        {
            string[] prefixes = { "System", "Microsoft", "netstandard", "mscorlib", "xunit", "Newtonsoft", "testhost" };
            return prefixes.Any(name.StartsWith);
        }
    }
}
