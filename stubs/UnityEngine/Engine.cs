// Stand-in for the Unity engine (not Unity's code): the player loop that the host drives. It sends
// the scripts' messages by name, runs coroutines, invokes and animators, destroys at the end of the frame,
// copies object trees for Instantiate and loads scenes through the builders the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly HashSet<MonoBehaviour> Awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> MethodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static string activeScene = "";
        private static bool _building;

        public static int FrameCount { get; private set; }
        public const float FrameTime = 0.02f;

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        /// <summary>Builds the named scene now, as the host's start does.</summary>
        public static void LoadSceneNow(string sceneName)
        {
            pendingScene = sceneName;
            ProcessSceneLoad();
        }

        /// <summary>Marks an object tree as a prefab: kept outside the scene, no messages, no search.</summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            var go = obj as GameObject ?? ((Component) (Object) obj).gameObject;
            go.isPrefab = true;
            return obj;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            FrameCount++;
            Input.BeginFrame();
            Time.realtimeSinceStartup += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            // FixedUpdate runs exactly once in each frame while timeScale is above zero, and
            // Time.time and timeSinceLevelLoad grow by fixedDeltaTime times timeScale rather than
            // by the frame's deltaTime; Unity runs FixedUpdate zero or more times per frame to
            // keep up with the time that has passed.
            if (Time.timeScale > 0)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Time.time += Time.fixedDeltaTime * Time.timeScale;
                Time.timeSinceLevelLoad += Time.fixedDeltaTime * Time.timeScale;
                CallStarts();
                foreach (var mb in LiveBehaviours().Where(Started.Contains)) Send(mb, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = FrameTime * Time.timeScale;
            }
            CallStarts();
            // Only Update is sent here and no LateUpdate follows, while Unity calls LateUpdate on
            // each enabled behaviour after the frame's Update calls.
            foreach (var mb in LiveBehaviours().Where(Started.Contains)) Send(mb, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (var animator in SceneComponents(false).OfType<Animator>().ToList())
                if (!animator.destroyed && animator.enabled && animator.gameObject.activeInHierarchy) Guard(() => animator.Tick(Time.deltaTime));
            if (Camera.main != null) Camera.onPostRender?.Invoke(Camera.main);
            ProcessDestroys();
            ProcessSceneLoad();
            Input.EndFrame();
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            Objects.ToList().Where(go => !go.destroyed && !go.IsPrefab && go.activeInHierarchy)
                .SelectMany(go => go.components.ToList()).OfType<MonoBehaviour>()
                .Where(mb => !mb.destroyed && mb.enabled_ && mb.gameObject_.activeInHierarchy);

        internal static IEnumerable<Component> SceneComponents(bool includeInactive) =>
            Objects.Where(go => !go.destroyed && !go.IsPrefab && (includeInactive || go.activeInHierarchy))
                .SelectMany(go => go.components).Where(c => !c.destroyed);

        private static bool Live(GameObject go) => !_building && !go.destroyed && !go.IsPrefab;

        private static void CallStarts()
        {
            foreach (var mb in LiveBehaviours().Where(mb => !Started.Contains(mb)).ToList())
            {
                if (mb.destroyed || !mb.enabled_ || !mb.gameObject_.activeInHierarchy || Started.Contains(mb)) continue;
                Started.Add(mb);
                Send(mb, "Start");
            }
        }

        internal static void OnAdded(Component c)
        {
            if (c is MonoBehaviour mb && Live(c.gameObject_) && c.gameObject_.activeInHierarchy)
            {
                Wake(mb);
                Send(mb, "OnEnable");
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (Awoken.Add(mb)) Send(mb, "Awake");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !Live(b.gameObject_) || !b.gameObject_.activeInHierarchy) return;
            if (mb.enabled_)
            {
                Wake(mb);
                if (mb.enabled_) Send(mb, "OnEnable");
            }
            else
            {
                Send(mb, "OnDisable");
            }
        }

        internal static void AfterActivate(GameObject go)
        {
            if (!Live(go)) return;
            foreach (var obj in go.Tree(false).ToList())
            foreach (var mb in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !obj.activeInHierarchy) continue;
                Wake(mb);
                if (mb.enabled_ && obj.activeInHierarchy) Send(mb, "OnEnable");
            }
        }

        internal static void BeforeDeactivate(GameObject go)
        {
            if (!Live(go) || !go.activeInHierarchy) return;
            foreach (var obj in go.Tree(false).ToList())
            foreach (var mb in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !mb.enabled_) continue;
                Send(mb, "OnDisable");
                StopCoroutines(mb);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (MethodCache.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return MethodCache[(type, name)] = found;
        }

        /// <summary>Calls the message on a behaviour as Unity does; an exception is logged and play goes on.</summary>
        public static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            var method = FindMethod(mb.GetType(), message);
            if (method == null) return;
            var args = method.GetParameters().Length == 1 ? new[] {arg} : null;
            if (method.ReturnType == typeof(IEnumerator))
            {
                Guard(() => mb.StartCoroutine((IEnumerator) method.Invoke(mb, args)));
                return;
            }
            Guard(() => method.Invoke(mb, args));
        }

        /// <summary>Sends a message to every behaviour on the object.</summary>
        public static void SendToObject(GameObject go, string message, object arg = null)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && mb.enabled_) Send(mb, message, arg);
        }

        /// <summary>Runs an action; an exception is logged, as Unity logs one from a script.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject_.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines.Where(c => c.owner == (object) owner)) co.done = true;
            Invokes.RemoveAll(i => i.Owner == (object) owner);
        }

        private static void Advance(Coroutine co)
        {
            try
            {
                while (!co.done)
                {
                    if (co.waitUntil != null && !co.waitUntil()) return;
                    co.waitUntil = null;
                    var top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        if (co.stack.Count == 0) co.done = true;
                        continue;
                    }
                    var frame = FrameCount;
                    switch (top.Current)
                    {
                        case IEnumerator nested:
                            co.stack.Push(nested);
                            break;
                        case WaitForSeconds w:
                            var until = Time.time + w.seconds;
                            co.waitUntil = () => FrameCount > frame && Time.time >= until - 1e-4f;
                            break;
                        case WaitForSecondsRealtime r:
                            var real = Time.realtimeSinceStartup + r.seconds;
                            co.waitUntil = () => FrameCount > frame && Time.realtimeSinceStartup >= real - 1e-4f;
                            break;
                        case Coroutine other:
                            co.waitUntil = () => other.done;
                            break;
                        case AsyncOperation op:
                            co.waitUntil = () => op.isDone;
                            break;
                        default:
                            co.waitUntil = () => FrameCount > frame;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
            }
        }

        private static bool Running(MonoBehaviour mb) => !mb.destroyed && !mb.gameObject_.destroyed && mb.gameObject_.activeInHierarchy;

        private static void RunCoroutines()
        {
            foreach (var co in Coroutines.ToList())
            {
                if (!Running(co.owner)) co.done = true;
                Advance(co);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            Invokes.Add(new InvokeEntry {Owner = owner, Method = method, Time = Time.time + delay, Rate = rate});

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.ToList())
            {
                if (!Running(entry.Owner))
                {
                    Invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.Time - 1e-4f) continue;
                if (entry.Rate >= 0) entry.Time += Math.Max(entry.Rate, Time.fixedDeltaTime);
                else Invokes.Remove(entry);
                Send(entry.Owner, entry.Method);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A component or child object is kept here by marking its root; Unity only accepts a
            // root object or a component on one, and otherwise warns and keeps nothing.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        private static void ProcessDestroys()
        {
            while (PendingDestroy.Count > 0)
            {
                var batch = PendingDestroy.ToList();
                PendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    BeforeDeactivate(go);
                    foreach (var o in go.Tree(true).ToList())
                    {
                        foreach (var c in o.components.ToList()) DestroyComponent(c, false);
                        o.destroyed = true;
                        Objects.Remove(o);
                    }
                    go.transform.parent_?.children.Remove(go.transform);
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Unity refuses to destroy a Transform and logs an error; no such check is made here, so a
        /// Transform is removed like any other component.
        /// </summary>
        private static void DestroyComponent(Component c, bool alone)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (alone && mb.enabled_ && Live(c.gameObject_) && c.gameObject_.activeInHierarchy) Send(mb, "OnDisable");
                StopCoroutines(mb);
                if (Awoken.Remove(mb)) Send(mb, "OnDestroy");
                Started.Remove(mb);
            }
            c.destroyed = true;
            if (alone) c.gameObject_.components.Remove(c);
        }

        private static void ProcessSceneLoad()
        {
            if (pendingScene == null) return;
            var sceneName = pendingScene;
            pendingScene = null;
            foreach (var go in Objects.Where(o => o.transform.parent == null && !o.keepOnLoad).Reverse().ToList()) DestroyNow(go);
            ProcessDestroys();
            if (!Builders.TryGetValue(sceneName, out var builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            activeScene = sceneName;
            Time.timeSinceLevelLoad = 0;
            var before = new HashSet<GameObject>(Objects);
            _building = true;
            try
            {
                builder();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in Objects.Where(o => !before.Contains(o) && o.transform.parent == null && !o.IsPrefab).ToList())
                if (go.activeInHierarchy) AfterActivate(go);
        }

        /// <summary>Instantiate: copies the object's whole tree as Unity does.</summary>
        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            var sourceGo = original as GameObject ?? ((Component) (Object) original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var wasBuilding = _building;
            _building = true;
            GameObject copy;
            try
            {
                copy = CopyTree(sourceGo, map);
                copy.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, (Component) pair.Value, map);
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, false);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            finally
            {
                _building = wasBuilding;
            }
            if (Live(copy) && copy.activeInHierarchy) AfterActivate(copy);
            return (T) map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) {tag = source.tag, activeSelf_ = source.activeSelf_};
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var nc = (Component) Activator.CreateInstance(c.GetType(), true);
                nc.gameObject_ = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.children.ToList())
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parent_ = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static bool EngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsNotSerialized || f.IsInitOnly || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                if (EngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, MapValue(f.GetValue(from), map));
        }

        private static object MapValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(MapValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList) Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(MapValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsClass && type.IsSerializable && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
