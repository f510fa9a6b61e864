// Stand-in for Unity's player loop: the objects of the scene, the lifecycle messages (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, SendMessage,
// Instantiate, Destroy, scene loads and the serialized fields of a blank scene. The start (and
// the tests) put the first scene's objects in with LoadSceneObjects and then call Step for each
// frame; time is simulated, a fixed step a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 30f;

        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Invocation> _invocations = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> _timedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Object> _frameDestroys = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// While above zero, new components wait for their Awake: a scene or a clone is being
        /// put together.
        /// </summary>
        private static int _deferActivation;
        private static List<Component> _deferred = new List<Component>();

        private static int _pendingScene = -1;

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        /// <summary>
        /// Set by Application.Quit; the start stops when it is set.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Puts a scene's objects in: what build creates gets its serialized references filled as
        /// a blank scene holds them, then setValues sets what the scene holds otherwise, then
        /// Awake and OnEnable run, in the order of creation.
        /// </summary>
        public static void LoadSceneObjects(Action build, Action setValues)
        {
            List<Component> created = Defer(build);
            for (int i = 0; i < created.Count; i++)
            {
                FillReferences(created[i], created);
            }
            setValues();
            Activate(created);
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, coroutines and Invoke, animations, LateUpdate,
        /// the end of the frame, then what was destroyed this frame goes.
        /// </summary>
        public static void Step()
        {
            if (_pendingScene >= 0)
            {
                UnloadScene();
            }
            Time.Advance(FrameStep);
            RunStarts();
            // Step never sends FixedUpdate, while Unity also calls FixedUpdate on its own fixed
            // timestep, which can run zero or several times in a frame. Scripts that move or count
            // in FixedUpdate therefore do nothing here.
            SendToAll("Update");
            RunStarts();
            RunCoroutines(false);
            RunInvocations();
            foreach (Object animator in FindActive(typeof(Animator)))
            {
                ((Animator)animator).Advance();
            }
            SendToAll("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        #region Objects

        internal static void Register(GameObject go)
        {
            _gameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return _gameObjects.ToArray();
        }

        /// <summary>
        /// The objects at the top of the hierarchy, active or not, in the order of creation.
        /// </summary>
        public static IEnumerable<Transform> Roots()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    yield return go.transform;
                }
            }
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            // Only the first type of each RequireComponent is added here. Unity's RequireComponent
            // can name up to three types and adds every one that is missing.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(required.m_Type0) == null)
                {
                    AddComponent(go, required.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            go.components.Add(component);
            InitSerializedDefaults(component, 0);
            if (_deferActivation > 0)
            {
                _deferred.Add(component);
            }
            else
            {
                Activate(new List<Component> { component });
            }
            return component;
        }

        private static List<Component> Defer(Action build)
        {
            List<Component> outer = _deferred;
            _deferred = new List<Component>();
            _deferActivation++;
            try
            {
                build();
                return _deferred;
            }
            finally
            {
                _deferActivation--;
                List<Component> created = _deferred;
                _deferred = outer;
                if (_deferActivation > 0)
                {
                    _deferred.AddRange(created);
                }
            }
        }

        private static void Activate(List<Component> components)
        {
            if (_deferActivation > 0)
            {
                return;
            }
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    SendEnable(mb);
                }
            }
        }

        /// <summary>
        /// Awake once when the object is first active, then OnEnable where the script is
        /// enabled; Start waits for the next frame.
        /// </summary>
        private static void SendEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                CallMessage(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                CallMessage(mb, "OnEnable");
                if (!mb.started && !_pendingStart.Contains(mb))
                {
                    _pendingStart.Add(mb);
                }
            }
        }

        private static void SendDisable(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (_deferActivation > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (active && go.activeInHierarchy)
                {
                    SendEnable(mb);
                }
                else if (!active)
                {
                    SendDisable(mb);
                    StopCoroutines(mb, null, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || _deferActivation > 0 || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                SendEnable(mb);
            }
            else
            {
                SendDisable(mb);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null)
            {
                return;
            }
            if (delay > 0f)
            {
                _timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
            else if (!_frameDestroys.Contains(obj))
            {
                _frameDestroys.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.destroyed = true;
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                _gameObjects.Remove(go);
            }
            else if (component != null && !(component is Transform))
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else if (component == null)
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                SendDisable(mb);
                StopCoroutines(mb, null, null);
                _invocations.RemoveAll(i => i.target == mb);
                if (mb.awoken)
                {
                    CallMessage(mb, "OnDestroy");
                }
            }
            if (!(c is Transform))
            {
                c.destroyed = true;
            }
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> timed in _timedDestroys.ToArray())
            {
                if (Time.time >= timed.Value)
                {
                    _timedDestroys.Remove(timed);
                    _frameDestroys.Add(timed.Key);
                }
            }
            Object[] due = _frameDestroys.ToArray();
            _frameDestroys.Clear();
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        #endregion

        #region Messages

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(InstanceMembers))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>
        /// Calls a lifecycle message where the script has one; an exception is logged, as Unity
        /// does, and the frame goes on. An IEnumerator Start runs as a coroutine.
        /// </summary>
        private static void CallMessage(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMethod(mb.GetType(), message, 0);
            if (method == null)
            {
                return;
            }
            object result = Invoke(mb, method, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                mb.StartCoroutine(routine);
            }
        }

        private static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object value)
        {
            MethodInfo method = FindMethod(mb.GetType(), name, 0);
            if (method != null)
            {
                return Invoke(mb, method, null);
            }
            method = FindMethod(mb.GetType(), name, 1);
            if (method != null)
            {
                return Invoke(mb, method, new object[] { value });
            }
            Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " that does not exist.");
            return null;
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                MethodInfo method = FindMethod(mb.GetType(), name, 1);
                if (method != null)
                {
                    Invoke(mb, method, new object[] { value });
                    received = true;
                    continue;
                }
                method = FindMethod(mb.GetType(), name, 0);
                if (method != null)
                {
                    Invoke(mb, method, null);
                    received = true;
                }
            }
            return received;
        }

        private static void SendToAll(string message)
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    {
                        CallMessage(mb, message);
                    }
                }
            }
        }

        private static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour[] pending = _pendingStart.FindAll(mb => mb.destroyed || mb.isActiveAndEnabled).ToArray();
                if (pending.Length == 0)
                {
                    return;
                }
                foreach (MonoBehaviour mb in pending)
                {
                    // One made inactive by an earlier Start waits until it is active again.
                    if (!mb.destroyed && !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    _pendingStart.Remove(mb);
                    if (!mb.destroyed && !mb.started)
                    {
                        mb.started = true;
                        CallMessage(mb, "Start");
                    }
                }
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            _invocations.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        private static void RunInvocations()
        {
            foreach (Invocation invocation in _invocations.ToArray())
            {
                if (invocation.time <= Time.time && _invocations.Remove(invocation) && invocation.target != null)
                {
                    // Through CallMethod, a method that takes one parameter is also found and is
                    // called with null. Unity's Invoke calls only parameterless methods.
                    CallMethod(invocation.target, invocation.method, null);
                }
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.owner == owner && (routine == null || c.routine == routine) && (handle == null || c == handle))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.finished = true;
            _coroutines.Remove(c);
        }

        /// <summary>
        /// Runs the routine to its next yield; a yielded IEnumerator runs nested in its place.
        /// </summary>
        private static void Advance(Coroutine c)
        {
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.finished)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                    }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null && !(yielded is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = yielded;
                c.resumeFrame = Time.frameCount + 1;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                {
                    c.resumeTime = Time.time + seconds.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object wait = c.waitFor;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= c.resumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).finished;
            }
            if (wait is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)wait).keepWaiting;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return Time.frameCount >= c.resumeFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.finished)
                {
                    continue;
                }
                if (c.owner == null)
                {
                    Finish(c);
                    continue;
                }
                if (Ready(c, endOfFrame))
                {
                    Advance(c);
                }
            }
        }

        #endregion

        #region Serialized fields

        private static bool IsOwn(Type type)
        {
            return type.Assembly != typeof(Object).Assembly;
        }

        /// <summary>
        /// An own script, not an own kind of engine widget (a Root.Button is a Button).
        /// </summary>
        private static bool IsOwnScript(Type type)
        {
            Type engineBase = type;
            while (IsOwn(engineBase))
            {
                engineBase = engineBase.BaseType;
            }
            return IsOwn(type) && engineBase == typeof(MonoBehaviour);
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (!IsOwn(t))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(InstanceMembers))
                {
                    if (IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>
        /// As Unity's serializer leaves a new script: a null string is "", arrays and lists are
        /// empty, [Serializable] classes are new.
        /// </summary>
        private static void InitSerializedDefaults(object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray && type.GetArrayRank() == 1)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (depth < 7 && IsSerializableClass(type))
                {
                    object value = Activator.CreateInstance(type, true);
                    field.SetValue(target, value);
                    InitSerializedDefaults(value, depth + 1);
                }
            }
        }

        /// <summary>
        /// Fills a scene script's null references as a blank scene holds them: an own-class
        /// component by the scene's object of that type, else a new blank child named after the
        /// field holding one; an engine component (an own widget too) or GameObject by a new blank
        /// child; art by a blank placeholder.
        /// </summary>
        private static void FillReferences(Component component, List<Component> scene)
        {
            // Unity itself assigns nothing at load. A reference left unset in the inspector stays
            // null, and using it raises UnassignedReferenceException. Every child, component and
            // placeholder made below therefore exists only in this stub.
            if (!IsOwn(component.GetType()))
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                // A field hidden from the inspector cannot be set in a scene.
                if (!typeof(Object).IsAssignableFrom(type) || !ReferenceEquals(field.GetValue(component), null) || field.IsDefined(typeof(HideInInspector), false))
                {
                    continue;
                }
                Object value = null;
                if (type == typeof(GameObject))
                {
                    value = NewChild(component, field.Name);
                }
                else if (typeof(Transform).IsAssignableFrom(type))
                {
                    value = NewChild(component, field.Name).transform;
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    type = NamedSubclass(type, field.Name);
                    value = IsOwnScript(type) ? FindInScene(type, scene) : null;
                    if (value == null && !type.IsAbstract)
                    {
                        List<Component> added = Defer(() => value = NewChild(component, field.Name).AddComponent(type));
                        scene.AddRange(added);
                    }
                }
                else if (!type.IsAbstract && type != typeof(AssetBundle) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = (Object)Activator.CreateInstance(type);
                    value.name = field.Name;
                }
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }

        /// <summary>
        /// A field of a base script type whose name is a subclass's (a Popup named
        /// changeProfilePopup) holds that subclass.
        /// </summary>
        private static Type NamedSubclass(Type type, string fieldName)
        {
            foreach (Type t in type.Assembly.GetTypes())
            {
                if (t.IsSubclassOf(type) && !t.IsAbstract && string.Equals(t.Name, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return t;
                }
            }
            return type;
        }

        private static GameObject NewChild(Component parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static Component FindInScene(Type type, List<Component> scene)
        {
            foreach (Component c in scene)
            {
                if (!c.destroyed && c.GetType() == type)
                {
                    return c;
                }
            }
            return null;
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (source == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                // For an asset clone, all is true, so every declared field is copied, private and
                // non-serialized ones included. Unity clones an asset such as a ScriptableObject
                // through serialization, so its non-serialized fields start at their defaults.
                CopyFields(original, asset, typeof(Object), new Dictionary<Object, Object>(), true);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = null;
            List<Component> created = Defer(() =>
            {
                clone = CloneHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, typeof(Component), map, false);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
            });
            Activate(created);
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            Transform from = source.transform;
            Transform to = clone.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            RectTransform fromRect = (RectTransform)from;
            RectTransform toRect = (RectTransform)to;
            toRect.anchorMin = fromRect.anchorMin;
            toRect.anchorMax = fromRect.anchorMax;
            toRect.pivot = fromRect.pivot;
            toRect.sizeDelta = fromRect.sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                _deferred.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(to, false);
            }
            return clone;
        }

        /// <summary>
        /// Copies what Unity copies on Instantiate: the serialized fields of scripts, the state of
        /// engine components; references into the cloned hierarchy point at the clones.
        /// </summary>
        private static void CopyFields(object from, object to, Type stopAt, Dictionary<Object, Object> map, bool all)
        {
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceMembers))
                {
                    if (field.IsStatic || field.IsLiteral || (IsOwn(t) && !all && !IsSerialized(field)))
                    {
                        continue;
                    }
                    field.SetValue(to, CloneValue(field.GetValue(from), map, 0));
                }
            }
            Behaviour behaviour = from as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)to).enabled = behaviour.enabled;
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : value;
            }
            if (value is Events.UnityEventBase)
            {
                // The clone gets a new, empty event. Unity's Instantiate copies the event's
                // persistent listeners, the ones set in the inspector, and drops only listeners
                // added at run time with AddListener.
                return Activator.CreateInstance(value.GetType());
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length && array.Rank == 1; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (depth < 7 && IsSerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, typeof(object), map, false);
                return copy;
            }
            return value;
        }

        #endregion

        #region Scenes

        internal static void RequestScene(int buildIndex)
        {
            _pendingScene = buildIndex;
        }

        /// <summary>
        /// Scenes are not written: loading one unloads every object.
        /// </summary>
        private static void UnloadScene()
        {
            _pendingScene = -1;
            // Every root is destroyed, with no check for DontDestroyOnLoad. Unity keeps objects
            // marked with DontDestroyOnLoad across a scene load.
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
        }

        #endregion
    }
}
