// Stand-in for Unity's player loop: scene loading, life-cycle messages, frames, coroutines, and the Host calls the start and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // Set by the DG.Tweening stand-in; called once a frame and on Reset.
        public static Action<float> TweenUpdate;
        public static Action TweenClear;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static GameObject creatingOwner;
        static bool building;
        static bool quitting;
        internal static int frame;
        static int endOfFrameStarted;
        internal static double time;
        internal static float deltaTime = 1f / 60f;

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo> routineCache = new Dictionary<(Type, string), MethodInfo>();

        public static bool HasQuit { get; private set; }

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>
        /// Marks everything destroyed without sending OnDisable or OnDestroy to any behaviour.
        /// </summary>
        public static void Reset()
        {
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            foreach (Coroutine co in routines)
            {
                co.done = true;
            }
            objects.Clear();
            components.Clear();
            routines.Clear();
            destroyQueue.Clear();
            Physics2DWorld.Clear();
            Input.Clear();
            creatingOwner = null;
            building = false;
            quitting = false;
            HasQuit = false;
            frame = 0;
            endOfFrameStarted = 0;
            time = 0;
            deltaTime = 1f / 60f;
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.width = 1080;
            Screen.height = 1920;
            TweenClear?.Invoke();
        }

        // Objects and components created from now on are held back (no Awake) until LoadScene.
        public static void BeginScene()
        {
            building = true;
        }

        // Awake then OnEnable, per component in creation order, for those on active objects.
        public static void LoadScene()
        {
            building = false;
            foreach (Component c in components.ToArray())
            {
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Wake(c);
                }
            }
        }

        public static void Step()
        {
            if (HasQuit)
            {
                return;
            }
            // Unlike Unity's player loop, no FixedUpdate or LateUpdate message is ever sent, and
            // physics advances once a frame by the whole frame time rather than in fixed steps.
            frame++;
            // Frame time is set from targetFrameRate, not measured, so by default Time.time moves
            // by exactly 1/60 s each frame.
            deltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            time += deltaTime;
            Input.BeginFrame();
            RunStarts();
            Physics2DWorld.Simulate(deltaTime);
            RunUpdates();
            RunRoutines(false);
            try
            {
                TweenUpdate?.Invoke(deltaTime);
            }
            catch (Exception e)
            {
                LogException(e, "tweens");
            }
            endOfFrameStarted = frame;
            RunRoutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        // Frames until that much simulated time has passed or the app has quit.
        public static void Run(float seconds)
        {
            double end = time + seconds;
            while (!HasQuit && time < end - 1e-6)
            {
                Step();
            }
        }

        public static void Focus(bool focus)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && IsLive(mb))
                {
                    Send(mb, "OnApplicationFocus", focus);
                }
            }
        }

        // Input.GetKeyUp(key) and Input.anyKey are true during the next frame.
        public static void KeyUp(KeyCode key)
        {
            Input.pendingKeys.Add(key);
        }

        // Input.touchCount is 1 during the next frame.
        public static void Touch()
        {
            Input.pendingTouch = true;
        }

        // ---- objects and components ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = creatingOwner;
            creatingOwner = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                creatingOwner = previous;
            }
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.requiredType != null && go.GetComponent(r.requiredType) == null)
                {
                    AddComponent(go, r.requiredType);
                }
            }
            Component c = CreateComponent(go, type);
            if (!building && !go.destroyed && go.activeInHierarchy)
            {
                Wake(c);
            }
            return c;
        }

        static bool IsLive(Behaviour b)
        {
            return b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Wake(Component c)
        {
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Send(mb, "Awake");
            }
            Enable(c);
        }

        static void Enable(Component c)
        {
            if (c is Behaviour b && !b.enableCalled && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                if (b is MonoBehaviour mb)
                {
                    Send(mb, "OnEnable");
                }
            }
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.enableCalled)
            {
                b.enableCalled = false;
                if (b is MonoBehaviour mb)
                {
                    Send(mb, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Enable(b);
            }
            else
            {
                Disable(b);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.active == value)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            go.active = value;
            HierarchyChanged(go, wasActive);
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (building || go.destroyed)
            {
                return;
            }
            bool nowActive = go.activeInHierarchy;
            if (nowActive && !wasActive)
            {
                Activate(go);
            }
            else if (wasActive && !nowActive)
            {
                Deactivate(go);
            }
        }

        // Awake (first time) and OnEnable for the object's components and its active descendants.
        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c.destroyed)
                {
                    continue;
                }
                if (!c.awoken)
                {
                    Wake(c);
                }
                else
                {
                    Enable(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!child.gameObject.destroyed && child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // OnDisable for enabled components and stops the coroutines, here and in the descendants.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Disable(c);
            }
            foreach (Coroutine co in routines)
            {
                if (ReferenceEquals(co.owner.gameObject, go))
                {
                    co.done = true;
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || destroyQueue.Contains(obj))
            {
                return;
            }
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                LogError("Destroying a Transform is not allowed; destroy its GameObject");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Transform))
                {
                    DestroyComponent(c);
                }
            }
            Transform t = go.transform;
            if ((object)t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            t.destroyed = true;
            components.Remove(t);
            go.components.Clear();
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            // Only OnDisable is sent here; unlike Unity, OnDestroy never is.
            Disable(c);
            foreach (Coroutine co in routines)
            {
                if (ReferenceEquals(co.owner, c))
                {
                    co.done = true;
                }
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            components.Remove(c);
        }

        static void RunDestroys()
        {
            Object[] queued = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object obj in queued)
            {
                DestroyNow(obj);
            }
        }

        // ---- frame phases ----

        static void RunStarts()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.started && IsLive(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void RunUpdates()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.started && IsLive(mb))
                {
                    Send(mb, "Update");
                }
            }
        }

        internal static void Quit()
        {
            if (quitting)
            {
                return;
            }
            quitting = true;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
            HasQuit = true;
        }

        // ---- messages ----

        static Type MessageArgument(string name)
        {
            // Only these message names get an argument; any other is sent with none, so a
            // behaviour's OnApplicationPause(bool) or OnCollisionEnter2D(Collision2D) is never
            // found here, unlike Unity.
            switch (name)
            {
                case "OnApplicationFocus":
                    return typeof(bool);
                case "OnTriggerEnter2D":
                case "OnTriggerExit2D":
                    return typeof(Collider2D);
                default:
                    return null;
            }
        }

        // The most derived method of that name, at any access level; a virtual one dispatches as usual.
        static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            Type argument = MessageArgument(name);
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (argument == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argument))
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name, object argument = null)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, MessageArgument(name) != null ? new object[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, mb.GetType().Name + "." + name + " on '" + mb.gameObject.name + "'");
            }
        }

        internal static MethodInfo FindRoutine(Type type, string name)
        {
            if (routineCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                        && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    {
                        found = m;
                        break;
                    }
                }
            }
            routineCache[(type, name)] = found;
            return found;
        }

        internal static void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }

        internal static void LogException(Exception e, string where)
        {
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                LogError("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutine(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
            }
        }

        internal static void StopRoutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in routines)
            {
                if (ReferenceEquals(co.owner, owner) && co.methodName == methodName)
                {
                    co.done = true;
                }
            }
        }

        static void Advance(Coroutine co)
        {
            co.wait = Coroutine.Wait.Running;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e, "coroutine " + (co.methodName ?? co.routine.GetType().Name) + " on '" + co.owner.gameObject.name + "'");
                co.done = true;
                return;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                co.done = true;
                Coroutine waiter = co.waiter;
                // The parent waiting on this one goes on at once.
                if (waiter != null && !waiter.done && waiter.wait == Coroutine.Wait.Child && waiter.child == co)
                {
                    Advance(waiter);
                }
                return;
            }
            co.waitFrame = frame;
            switch (co.routine.Current)
            {
                case WaitForSeconds w:
                    co.wait = Coroutine.Wait.Seconds;
                    co.waitUntil = time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                // WaitForFixedUpdate resumes at the end of the frame like WaitForEndOfFrame, not
                // after a physics step as in Unity.
                case WaitForFixedUpdate _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    co.waitFrame = endOfFrameStarted == frame ? frame + 1 : frame;
                    break;
                case Coroutine nested when !nested.done:
                    co.wait = Coroutine.Wait.Child;
                    co.child = nested;
                    nested.waiter = co;
                    break;
                default:
                    // null, WWW (already done) and anything else: the next frame.
                    co.wait = Coroutine.Wait.NextFrame;
                    break;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = co.wait == Coroutine.Wait.EndOfFrame && co.waitFrame <= frame;
                }
                else if (co.wait == Coroutine.Wait.NextFrame)
                {
                    ready = frame > co.waitFrame;
                }
                else if (co.wait == Coroutine.Wait.Seconds)
                {
                    ready = frame > co.waitFrame && time + 1e-6 >= co.waitUntil;
                }
                else
                {
                    ready = false;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            routines.RemoveAll(co => co.done);
        }
    }
}
