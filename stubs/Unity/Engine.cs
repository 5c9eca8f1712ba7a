// Stand-in for the Unity engine's player loop: the frame loop that runs Start, Update, coroutines,
// end-of-frame waits, deferred Destroy and async continuations, driven by the host (the player or
// a test) through Engine.RunFrame / RunUntil.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly FrameSynchronizationContext Context = new FrameSynchronizationContext();
        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static int FrameCount { get; private set; }

        /// <summary>Set once Application.Quit has been agreed to; the host stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>An exception thrown by a message or coroutine is logged, as the engine does.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>Makes the frame loop's context the current one, so awaits resume on frames.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(Context);

        internal static object Construct(Type type)
        {
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Array.Empty<object>(), null);
        }

        internal static void SendMessage(Object target, string message)
        {
            var type = target.GetType();
            if (!MessageCache.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (method != null) break;
                }
                MessageCache[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        private static void Report(Exception e)
        {
            Debug.LogException(e);
            UnhandledException?.Invoke(e);
        }

        /// <summary>Awake (once) and OnEnable for a component that has become active.</summary>
        internal static void Activate(Component component)
        {
            if (!(component is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendMessage(mb, "Awake");
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.enabledMessageSent)
            {
                mb.enabledMessageSent = true;
                SendMessage(mb, "OnEnable");
                if (!mb.started && !PendingStart.Contains(mb)) PendingStart.Add(mb);
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.enabledMessageSent) return;
            mb.enabledMessageSent = false;
            StopAllCoroutines(mb);
            SendMessage(mb, "OnDisable");
        }

        internal static void OnHierarchyActiveChanged(GameObject root, bool active)
        {
            var objects = root.transform.SelfAndDescendants(true)
                .Where(t => t.gameObject.activeSelf).Select(t => t.gameObject).ToList();
            foreach (var go in objects)
            {
                if (active && !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (active) Activate(mb); else Deactivate(mb);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parentTransform?.children.Remove(go.transform);
                GameObject.all.Remove(go);
            }
            else if (obj is Transform t)
            {
                // Here, destroying a Transform destroys its whole game object. Unity refuses that
                // call, logs an error and leaves the object in place.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledMessageSent) Deactivate(mb);
                if (mb.awoken) SendMessage(mb, "OnDestroy");
                StopAllCoroutines(mb);
            }
            c.destroyed = true;
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            Coroutines.Add(coroutine);
            Step(coroutine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.owner, owner) && ReferenceEquals(c.root, routine)))
                c.finished = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.owner, owner))) c.finished = true;
        }

        /// <summary>Advances a coroutine until it yields something to wait on.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.finished = true;
                    return;
                }
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.finished = true;
                    Report(e);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.finished = true;
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    case null:
                        co.waitingOn = null;
                        co.resumeFrame = FrameCount + 1;
                        return;
                    case WaitForSeconds w:
                        co.waitingOn = w;
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame e:
                        co.waitingOn = e;
                        return;
                    case Coroutine other:
                        co.waitingOn = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.waitingOn = op;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.waitingOn = null;
                        co.resumeFrame = FrameCount + 1;
                        return;
                }
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            switch (co.waitingOn)
            {
                case null: return !endOfFrame && FrameCount >= co.resumeFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.resumeAt;
                case WaitForEndOfFrame _: return endOfFrame;
                case Coroutine other: return !endOfFrame && other.finished;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return false;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.finished || !IsReady(co, endOfFrame)) continue;
                co.waitingOn = null;
                Step(co);
            }
            Coroutines.RemoveAll(c => c.finished);
        }

        /// <summary>One frame: Start, Update, coroutines, posted continuations, end of frame, Destroy.</summary>
        public static void RunFrame()
        {
            Install();
            FrameCount++;
            Time.BeginFrame();
            foreach (var mb in PendingStart.ToList())
            {
                PendingStart.Remove(mb);
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                SendMessage(mb, "Start");
            }
            foreach (var go in GameObject.all.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                        SendMessage(mb, "Update");
                }
            }
            // This loop sends no FixedUpdate or LateUpdate messages, unlike Unity, which calls
            // LateUpdate after Update each frame and FixedUpdate on its physics step.
            RunCoroutines(false);
            Context.Drain();
            RunCoroutines(true);
            foreach (var obj in PendingDestroy.ToList())
            {
                PendingDestroy.Remove(obj);
                DestroyNow(obj);
            }
        }

        /// <summary>Runs frames until the condition holds or the time is up; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10, int frameMilliseconds = 5)
        {
            var deadline = Clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (Clock.Elapsed.TotalSeconds > deadline || QuitRequested) return condition();
                RunFrame();
                Thread.Sleep(frameMilliseconds);
            }
            return true;
        }

        public static void RunFor(float seconds, int frameMilliseconds = 5)
        {
            var until = Clock.Elapsed.TotalSeconds + seconds;
            RunUntil(() => Clock.Elapsed.TotalSeconds >= until, seconds + 1, frameMilliseconds);
        }

        /// <summary>Destroys every object and forgets pending work: a fresh scene for the next test.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToList()) DestroyNow(go);
            GameObject.all.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            PendingStart.Clear();
            Context.Clear();
            QuitRequested = false;
            Application.ResetQuitHandlers();
        }

        internal static void Quit()
        {
            foreach (var go in GameObject.all.ToList())
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed) SendMessage(mb, "OnApplicationQuit");
            // In Unity, quitting then disables and destroys the scene's objects. Here no OnDisable
            // or OnDestroy follows, so objects stay as they are until Reset.
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        private sealed class FrameSynchronizationContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            /// <summary>
            /// Send runs the callback at once on whatever thread calls it. Unity's context, when
            /// called from another thread, queues the callback for the main thread and blocks until
            /// it has run.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                var count = _queue.Count;
                for (var i = 0; i < count && _queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }

            public void Clear()
            {
                while (_queue.TryDequeue(out _))
                {
                }
            }
        }
    }

    public static class Time
    {
        private static double _last;
        private static float _frameTime;
        public static float time => Engine.FrameCount == 0 ? realtimeSinceStartup : _frameTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        /// <summary>
        /// timeScale is stored but never read, so time, deltaTime and WaitForSeconds keep real
        /// speed. In Unity a scale of 0 stops scaled time and its waits.
        /// </summary>
        public static float timeScale { get; set; } = 1;
        public static int frameCount => Engine.FrameCount;
        public static float realtimeSinceStartup => (float)Engine.Clock.Elapsed.TotalSeconds;

        internal static void BeginFrame()
        {
            var now = Engine.Clock.Elapsed.TotalSeconds;
            // No cap is applied, so a long stall gives an equally long deltaTime, unlike Unity,
            // which limits it to Time.maximumDeltaTime.
            deltaTime = (float)(now - _last);
            _last = now;
            _frameTime = (float)now;
        }
    }
}
