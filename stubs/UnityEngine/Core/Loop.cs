// Stand-in for Unity's player loop and UnityEngine.Time: messages found by name, Start before the first
// Update, fixed steps with physics, coroutines, Invoke timers, end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_FixedTime, s_UnscaledTime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;

        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        /// <summary>
        /// The default step is 1/60 s here, so FixedUpdate and physics run exactly once per stub
        /// frame. Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get; internal set; }
    }

    internal static class Loop
    {
        internal class Timer { public MonoBehaviour Owner; public string Method; public double Due; }

        /// <summary>
        /// Every frame lasts exactly this long in unscaled time, and this times timeScale in scaled
        /// time. Unity measures the real time between frames instead.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal static readonly List<Object> s_PendingDestroys = new List<Object>();
        internal static readonly List<Timer> s_Invokes = new List<Timer>();
        static readonly List<KeyValuePair<Object, double>> s_DelayedDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Behaviour> s_PendingStarts = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool s_Deferring;

        internal static void Reset()
        {
            foreach (GameObject go in s_All)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_All.Clear();
            s_PendingDestroys.Clear();
            s_DelayedDestroys.Clear();
            s_Invokes.Clear();
            s_PendingStarts.Clear();
            s_Coroutines.Clear();
            s_Deferring = false;
            Time.s_Time = Time.s_FixedTime = Time.s_UnscaledTime = Time.s_LevelLoadTime = 0;
            Time.s_DeltaTime = Time.s_UnscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.s_UnscaledDeltaTime = FrameTime;
            Time.s_UnscaledTime += FrameTime;
            Time.s_DeltaTime = FrameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Input.NextFrame();
            SceneManager.ProcessPending();
            RunStarts();
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                    ResumeCoroutines(co => co.Waiting is WaitForFixedUpdate);
                }
                finally { Time.s_InFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(Ready);
            Broadcast("LateUpdate");
            Renderer.UpdateVisibility();
            ResumeCoroutines(co => co.Waiting is WaitForEndOfFrame);
            foreach (var pair in s_DelayedDestroys.ToArray())
                if (pair.Value <= Time.s_Time) { s_DelayedDestroys.Remove(pair); s_PendingDestroys.Add(pair.Key); }
            while (s_PendingDestroys.Count > 0)
            {
                Object o = s_PendingDestroys[0];
                s_PendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod);
                if (found != null) break;
            }
            return s_Methods[key] = found;
        }

        static object Invoke(MethodInfo method, Object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static bool Call(Behaviour b, string name)
        {
            MethodInfo m = Find(b.GetType(), name, 0);
            if (m == null) return false;
            object result = Invoke(m, b, null);
            // Any message returning an IEnumerator starts a coroutine here, Update and Awake
            // included. Unity runs Start and some event messages as coroutines, but not Update.
            if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }

        internal static bool Send(Behaviour b, string name, object value)
        {
            MethodInfo m = Find(b.GetType(), name, 1);
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(m, b, new[] { value });
                return true;
            }
            return Call(b, name);
        }

        internal static object CallByName(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = value != null ? Find(b.GetType(), name, 1) : null;
            if (m != null) return m.Invoke(b, new[] { value });
            m = Find(b.GetType(), name, 0);
            // A missing method throws MissingMethodException here, which RunInvokes then logs as
            // an exception. Unity's Invoke instead logs an error saying the method couldn't be
            // called.
            if (m == null) throw new MissingMethodException(b.GetType().Name, name);
            return m.Invoke(b, null);
        }

        internal static void Broadcast(string message, object value = null, bool started = true)
        {
            foreach (GameObject go in s_All.ToArray())
            {
                if (!Live(go)) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is Behaviour b && !b.m_Destroyed && b.enabled && (b.m_Started || !started) && go.activeInHierarchy)
                    {
                        if (value == null) Call(b, message);
                        else Send(b, message, value);
                    }
            }
        }

        // ---- activation ----

        static bool Live(GameObject go) { return !go.m_IsAsset && go.activeInHierarchy && !s_Deferring; }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToArray())
                foreach (GameObject g in Subtree(child.gameObject)) yield return g;
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Subtree(root).ToArray())
                foreach (Component c in go.m_Components.ToArray()) Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (c is Behaviour b && !b.m_Destroyed && Live(b.gameObject)) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Call(b, "OnEnable");
                if (!b.m_Started && !s_PendingStarts.Contains(b)) s_PendingStarts.Add(b);
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || !Live(b.gameObject)) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ChangeActivation(GameObject root, Action change)
        {
            var before = Subtree(root).Select(g => (g, Live(g))).ToList();
            change();
            foreach (var (g, was) in before)
                if (was && !Live(g))
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b)
                        {
                            Sleep(b);
                            if (b is MonoBehaviour mb) StopCoroutines(mb, co => true);
                        }
            foreach (var (g, was) in before)
                if (!was && Live(g)) foreach (Component c in g.m_Components.ToArray()) Activate(c);
        }

        static void RunStarts()
        {
            foreach (Behaviour b in s_PendingStarts.ToArray())
            {
                if (b.m_Destroyed || b.m_Started) { s_PendingStarts.Remove(b); continue; }
                if (!b.isActiveAndEnabled || !Live(b.gameObject) || DestroyPending(b)) continue;
                s_PendingStarts.Remove(b);
                b.m_Started = true;
                Call(b, "Start");
            }
        }

        // ---- destroy ----

        // An object destroyed in its Awake goes at the end of the frame, before it would start.
        static bool DestroyPending(Component c)
        {
            if (s_PendingDestroys.Contains(c)) return true;
            for (Transform t = c.transform; t != null; t = t.parent)
                if (s_PendingDestroys.Contains(t.gameObject)) return true;
            return false;
        }

        internal static void DestroyLater(Object obj, float t) { s_DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                GameObject[] all = Subtree(go).ToArray();
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components) if (c is Behaviour b) Sleep(b);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy");
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                    s_All.Remove(g);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    Sleep(b);
                    if (b.m_Awoken) Call(b, "OnDestroy");
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Timer { Owner = owner, Method = method, Due = Time.s_Time + time });
        }

        static void RunInvokes()
        {
            foreach (Timer t in s_Invokes.ToArray())
            {
                if (t.Owner == null) { s_Invokes.Remove(t); continue; }
                if (t.Due > Time.s_Time + 1e-6 || !s_Invokes.Contains(t)) continue;
                s_Invokes.Remove(t);
                try { CallByName(t.Owner, t.Method, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = MethodNameOf(routine) };
            co.Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        // A compiler-made iterator is named like "<Fade>d__12".
        static string MethodNameOf(IEnumerator routine)
        {
            string n = routine.GetType().Name;
            return n.StartsWith("<") && n.IndexOf('>') > 0 ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.Owner == owner && match(co)) { co.Done = true; s_Coroutines.Remove(co); }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.Waiting)
            {
                case null: return Time.frameCount >= co.ResumeFrame;
                case WaitForSeconds _: return Time.s_Time + 1e-6 >= co.WaitUntil;
                case Coroutine other: return other.Done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return false;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.Done) continue;
                if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Done = true;
                    s_Coroutines.Remove(co);
                    continue;
                }
                if (ready(co)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    co.Stack.Clear();
                }
                if (!moved)
                {
                    if (co.Stack.Count > 0) co.Stack.Pop();
                    if (co.Stack.Count == 0) { co.Done = true; s_Coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                co.Waiting = y is YieldInstruction || y is CustomYieldInstruction || y is AsyncOperation ? y : null;
                if (y is WaitForSeconds w) co.WaitUntil = Time.s_Time + w.m_Seconds;
                else if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.Stack.Push(nested); continue; }
                co.ResumeFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
