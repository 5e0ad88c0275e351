// Stand-in for CielaSpike's Thread Ninja: a coroutine whose code runs on a worker thread until it
// yields Ninja.JumpToUnity, and then on the main loop (as an engine coroutine, so its waits are the
// engine's) until it yields Ninja.JumpBack. On the worker, WaitForSeconds sleeps the thread.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }

    // the running routine; the engine steps it as a coroutine on the main loop
    public class Task : IEnumerator
    {
        readonly IEnumerator routine;
        volatile bool onWorker, finished;
        bool started;
        object current;

        public Task(IEnumerator routine) { this.routine = routine; }

        public object Current => current;

        public bool MoveNext()
        {
            current = null;
            if (!started)
            {
                started = true;
                StartWorker();
                return true;
            }
            if (onWorker) return true; // wait a frame for the worker
            while (!finished && Step())
            {
                if (routine.Current == Ninja.JumpToUnity) continue;
                if (routine.Current == Ninja.JumpBack)
                {
                    StartWorker();
                    return true;
                }
                current = routine.Current;
                return true;
            }
            return false;
        }

        public void Reset() { throw new NotSupportedException(); }

        void StartWorker()
        {
            onWorker = true;
            new Thread(RunOnWorker) { IsBackground = true }.Start();
        }

        void RunOnWorker()
        {
            while (Step())
            {
                if (routine.Current == Ninja.JumpToUnity)
                {
                    onWorker = false;
                    return;
                }
                if (routine.Current is WaitForSeconds wait) Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
            }
            onWorker = false;
        }

        // one step of the routine; false when it ended or failed
        bool Step()
        {
            try
            {
                if (routine.MoveNext()) return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finished = true;
            return false;
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
