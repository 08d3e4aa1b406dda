// Stand-in for the Unity engine: not the real thing; MonoBehaviour with Invoke by method name and coroutines on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;
        internal bool Running => !destroyed && enabledField && awoken && go != null && go.activeInHierarchy;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.InvokeTimer { owner = this, method = methodName, due = Engine.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => Engine.invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.method == methodName);

        // Runs the routine at once up to its first yield, as the engine does.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The routine starts whatever Running says; Unity refuses, with an error, when the
            // game object is inactive.
            var c = new Coroutine { owner = this, routine = routine };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Guard(c.Advance);
            return c;
        }
        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.owner == this && c.routine == routine);
        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> f; public WaitUntil(Func<bool> predicate) { f = predicate; }
        public override bool keepWaiting => !f();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> f; public WaitWhile(Func<bool> predicate) { f = predicate; }
        public override bool keepWaiting => f();
    }

    // A running routine: a stack of nested IEnumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double resumeAt;
        int resumeFrame;

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is Coroutine c) return !Engine.coroutines.Contains(c);
            if (wait is WaitForSeconds) return Engine.time >= resumeAt - 1e-4;
            return Engine.frame >= resumeFrame;
        }

        internal void Advance()
        {
            try { Run(); } catch { Engine.coroutines.Remove(this); throw; }
        }

        void Run()
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e) { stack.Push(e); continue; }
                wait = y;
                if (y is WaitForSeconds w) resumeAt = Engine.time + w.seconds;
                resumeFrame = Engine.frame + 1;
                return;
            }
            Engine.coroutines.Remove(this);
        }
    }
}
