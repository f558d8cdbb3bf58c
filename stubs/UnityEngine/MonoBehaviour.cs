// Stand-in for the Unity engine: MonoBehaviour and coroutines (yield return null, WaitForSeconds,
// WaitForEndOfFrame, WaitForSecondsRealtime, a nested IEnumerator or Coroutine), resumed by
// StandIn.Player's frame loop.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// The coroutine starts and runs to its first yield even on an inactive object, where Unity
        /// logs an error and does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Runs(routine)) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits on unscaled time, frame by frame as a nested routine; the wait starts when first yielded.</summary>
    public sealed class WaitForSecondsRealtime : IEnumerator
    {
        private readonly float seconds;
        private float end = -1f;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (end < 0f) end = Time.unscaledTime + seconds;
            if (Time.unscaledTime < end) return true;
            end = -1f;
            return false;
        }

        public void Reset() { end = -1f; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int resumeFrame;
        private float resumeTime;
        private Coroutine awaited;
        internal bool atEndOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done || endOfFrame != atEndOfFrame) return false;
            if (awaited != null) return awaited.done;
            return endOfFrame || (Time.frameCount >= resumeFrame && Time.time >= resumeTime);
        }

        internal void Step()
        {
            atEndOfFrame = false;
            awaited = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    // The engine logs an exception thrown inside a coroutine and ends only that coroutine.
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                resumeTime = 0f;
                if (current is Coroutine other) awaited = other;
                else if (current is WaitForSeconds wait) resumeTime = Time.time + wait.seconds;
                else if (current is WaitForEndOfFrame) atEndOfFrame = true;
                return;
            }
            if (!done) Stop();
        }
    }
}
