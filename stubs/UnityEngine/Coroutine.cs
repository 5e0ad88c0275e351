// Stand-in for the engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// CustomYieldInstruction and AsyncOperation (a coroutine that yields one waits until it is done).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame = -1;
        internal float resumeAt;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (Time.time < resumeAt) return false;
            if (waitCoroutine != null && !waitCoroutine.done) return false;
            if (waitOperation != null && !waitOperation.isDone) return false;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    /// <summary>
    /// This AsyncOperation has only isDone, set by Finish; Unity's also has progress, priority,
    /// allowSceneActivation and a completed event, none of which this stub provides.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;

        public bool isDone => done;

        internal void Finish()
        {
            done = true;
        }
    }
}
