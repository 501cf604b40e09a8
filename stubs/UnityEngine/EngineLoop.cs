// Stand-in for Unity's player loop, on one main thread: each Step() is one frame (scene load,
// Start, 2D triggers, Update, coroutines, Invoke, LateUpdate, OnGUI, deferred Destroy); game
// time follows the clock. The start (player/) and the tests drive the game through Step and
// RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Func<bool> ready;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public bool allowSceneActivation { get; set; } = true;

        public bool isDone { get; internal set; }

        public float progress
        {
            get { return isDone ? 1f : 0.9f; }
        }
    }

    public static class Time
    {
        static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }
    }

    public static class EngineLoop
    {
        /// The time a frame takes at the player's pace (30 frames a second).
        public const float FrameTime = 1f / 30f;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> _hooks = new List<Action>();
        static AsyncOperation _pendingScene;
        static float _lastFrame;

        public static int MainThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;

        /// Every object at the top of the scene, in order.
        public static GameObject[] RootObjects
        {
            get { return Scene.roots.ConvertAll(t => t.gameObject).ToArray(); }
        }

        /// Work that a library stand-in runs on the main thread once a frame, after Update.
        internal static void AddFrameHook(Action hook)
        {
            lock (_hooks)
            {
                _hooks.Add(hook);
            }
        }

        /// Runs one frame.
        public static void Step()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            float now = Time.realtimeSinceStartup;
            Time.frameCount++;
            Time.deltaTime = Math.Min(Math.Max(now - _lastFrame, 0.001f), 0.1f);
            Time.time += Time.deltaTime;
            _lastFrame = now;

            if (_pendingScene != null && _pendingScene.allowSceneActivation)
            {
                AsyncOperation op = _pendingScene;
                _pendingScene = null;
                LoadSceneNow(op);
            }

            RunStarts();
            Physics2D.Step();
            foreach (MonoBehaviour mb in Lifecycle.live.ToArray())
            {
                if (mb.enabledCalled && mb.started && !mb.destroyed)
                {
                    Lifecycle.Call(mb, "Update");
                }
            }
            Action[] hooks;
            lock (_hooks)
            {
                hooks = _hooks.ToArray();
            }
            foreach (Action hook in hooks)
            {
                try
                {
                    hook();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            StepCoroutines();
            StepInvokes();
            foreach (MonoBehaviour mb in Lifecycle.live.ToArray())
            {
                if (mb.enabledCalled && mb.started && !mb.destroyed)
                {
                    Lifecycle.Call(mb, "LateUpdate");
                    Lifecycle.Call(mb, "OnGUI");
                }
            }
            StepDestroys();
            Input.EndFrame();
        }

        /// Runs frames until the condition holds or the real timeout passes.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < timeoutSeconds)
            {
                Step();
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(2);
            }
            return false;
        }

        /// Destroys every object, forgets all scheduled work and lifts the pointer.
        public static void Reset()
        {
            foreach (Transform root in Scene.roots.ToArray())
            {
                Lifecycle.DestroyNow(root.gameObject);
            }
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _pendingScene = null;
            Lifecycle.pendingStart.Clear();
            Input.SetMouseButton(0, false);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100 && Lifecycle.pendingStart.Count > 0; round++)
            {
                MonoBehaviour[] pending = Lifecycle.pendingStart.ToArray();
                Lifecycle.pendingStart.Clear();
                bool any = false;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.destroyed || mb.started)
                    {
                        continue;
                    }
                    if (!mb.enabledCalled)
                    {
                        Lifecycle.pendingStart.Add(mb);
                        continue;
                    }
                    any = true;
                    mb.started = true;
                    IEnumerator routine = Lifecycle.Call(mb, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(mb, routine);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void RequestScene(AsyncOperation op)
        {
            _pendingScene = op;
        }

        static void LoadSceneNow(AsyncOperation op)
        {
            foreach (Transform root in Scene.roots.ToArray())
            {
                if (!root.gameObject.dontDestroyOnLoad)
                {
                    Lifecycle.DestroyNow(root.gameObject);
                }
            }
            Views.LoadScene(op.scene);
            Application.loadedLevelName = op.scene;
            op.isDone = true;
            RunStarts();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            object y = c.routine.Current;
            int frame = Time.frameCount;
            if (y is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)y).seconds;
                c.ready = () => Time.frameCount > frame && Time.time >= until - 1e-4f;
            }
            else if (y is Coroutine)
            {
                Coroutine other = (Coroutine)y;
                c.ready = () => Time.frameCount > frame && other.done;
            }
            else if (y is IEnumerator)
            {
                Coroutine nested = StartCoroutine(c.owner, (IEnumerator)y);
                c.ready = () => Time.frameCount > frame && (nested == null || nested.done);
            }
            else if (y is WWW)
            {
                WWW www = (WWW)y;
                c.ready = () => www.isDone;
            }
            else if (y is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)y;
                c.ready = () => op.isDone;
            }
            else
            {
                c.ready = () => Time.frameCount > frame;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.ready())
                {
                    Advance(c);
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float time)
        {
            _invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }


        static void StepInvokes()
        {
            foreach (Invocation i in _invokes.ToArray())
            {
                if (i.owner.destroyed)
                {
                    _invokes.Remove(i);
                    continue;
                }
                if (Time.time < i.time - 1e-4f)
                {
                    continue;
                }
                _invokes.Remove(i);
                if (Lifecycle.Call(i.owner, i.method) == null && Lifecycle.FindMethod(i.owner.GetType(), i.method) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void StepDestroys()
        {
            foreach (KeyValuePair<Object, float> d in _destroys.ToArray())
            {
                if (Time.time >= d.Value - 1e-4f)
                {
                    _destroys.Remove(d);
                    Lifecycle.DestroyNow(d.Key);
                }
            }
        }
    }
}
