// Stand-in for the engine's player loop (no Unity type of this name): runs frames of 1/60 s of
// simulated time (FixedUpdate every Time.fixedDeltaTime, Start, Update, the main-thread queue,
// coroutines, Invoke, LateUpdate, the frame-end work and the destroys of the frame), holds the
// activation of objects while a scene is built or copied, and takes work from other threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<GameObject> heldActivations = new List<GameObject>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int holdDepth;
        static double fixedTime;

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        // frames keep pace with the wall clock when set (the player does; tests run as fast as they can)
        public static bool RealTime;

        public static bool InFrame { get; private set; }

        public static bool QuitRequested { get; internal set; }

        // work for the end of each frame (the audio device)
        internal static event Action FrameEnd;

        // runs the action on the main loop, in the next frame
        public static void Post(Action action) { mainThreadQueue.Enqueue(action); }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, (int)Math.Round(seconds / FrameTime));
            double start = clock.Elapsed.TotalSeconds;
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame();
                if (RealTime)
                {
                    double ahead = start + (i + 1) * FrameTime - clock.Elapsed.TotalSeconds;
                    if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }

        public static void RunFrame()
        {
            InFrame = true;
            Input.BeginFrame();
            Time.frameCount++;
            // Time.time advances by exactly 1/60 s each frame here, however long the frame really
            // took; in Unity, frame time follows the real clock, so timing here is the same on
            // every run.
            Time.time = Time.frameCount * FrameTime;
            Time.deltaTime = Time.fixedDeltaTime;
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Send("FixedUpdate");
            }
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                mb.SendMessageNow("Start");
            }
            Send("Update");
            DrainQueue();
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (!c.done && c.lastFrame != Time.frameCount && c.Ready()) Step(c);
                }
            }
            foreach (Invocation inv in invocations.Where(i => i.time <= Time.time).ToArray())
            {
                invocations.Remove(inv);
                if (inv.target) inv.target.SendMessageNow(inv.method);
            }
            Send("LateUpdate");
            FrameEnd?.Invoke();
            foreach (Object o in toDestroy.ToArray()) Object.DestroyImmediate(o);
            toDestroy.Clear();
            InFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        static IEnumerable<MonoBehaviour> Live() { return behaviours.ToArray().Where(b => !b.destroyed); }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.started && mb.isActiveAndEnabled && mb.HasMessage(message)) mb.SendMessageNow(message);
            }
        }

        static void DrainQueue()
        {
            while (mainThreadQueue.TryDequeue(out Action action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.RemoveAll(b => b.destroyed);
            behaviours.Add(mb);
        }

        // runs the coroutine up to its next wait
        internal static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitCoroutine = null;
            c.waitOperation = null;
            c.resumeAt = 0f;
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    c.owner.coroutines.Remove(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    c.owner.StopCoroutine(c);
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
                    case Coroutine other: c.waitCoroutine = other; return;
                    case AsyncOperation op: c.waitOperation = op; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour target)
        {
            invocations.RemoveAll(i => i.target == target);
        }

        internal static void DestroyAtEndOfFrame(Object o)
        {
            // Outside a frame, the object is destroyed at once here; Unity's Destroy always waits
            // until the current update loop has finished.
            if (InFrame) toDestroy.Add(o);
            else Object.DestroyImmediate(o);
        }

        // while held, objects that become active are woken only when the outermost hold ends
        internal static IDisposable HoldActivation()
        {
            holdDepth++;
            return new Release();
        }

        class Release : IDisposable
        {
            public void Dispose()
            {
                if (--holdDepth > 0) return;
                GameObject[] pending = heldActivations.Distinct().ToArray();
                heldActivations.Clear();
                foreach (GameObject go in pending) Activate(go);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (holdDepth > 0)
            {
                heldActivations.Add(go);
                return;
            }
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Awaken();
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in Live()) mb.SendMessageNow("OnApplicationQuit");
        }

        // destroys every object and clears the loop's state, as a new start of the player would
        public static void Reset()
        {
            foreach (GameObject go in GameObject.roots.ToArray()) Object.DestroyImmediate(go);
            behaviours.Clear();
            toDestroy.Clear();
            invocations.Clear();
            heldActivations.Clear();
            while (mainThreadQueue.TryDequeue(out _)) { }
            holdDepth = 0;
            fixedTime = 0;
            Time.frameCount = 0;
            Time.time = 0f;
            QuitRequested = false;
            Application.ResetPaths();
            PlayerPrefs.Reload();
            DG.Tweening.DOTween.Reset();
            AudioDevice.Reset();
        }
    }
}
