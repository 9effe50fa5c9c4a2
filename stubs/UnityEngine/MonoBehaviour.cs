// Part of the Unity stand-in: MonoBehaviour life cycle, messages found by reflection, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started, destroyCalled;

        // ---- life cycle (called by GameObject and Engine) ----
        internal void ActivateNow()
        {
            if (destroyed) return;
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (enabledField && !enabledState && !destroyed && gameObject.activeInHierarchy)
            {
                enabledState = true;
                Messages.Send(this, "OnEnable");
            }
        }
        internal void DeactivateNow(bool stopCoroutines = true)
        {
            if (enabledState)
            {
                enabledState = false;
                Messages.Send(this, "OnDisable");
            }
            if (stopCoroutines) StopAllCoroutines();
        }
        internal void DestroyCallbacks()
        {
            if (destroyCalled) return;
            destroyCalled = true;
            StopAllCoroutines();
            Engine.CancelInvokes(this, null);
            if (awoken) Messages.Send(this, "OnDestroy");
        }
        internal void StartNow()
        {
            started = true;
            if (Messages.Send(this, "Start") is IEnumerator routine) StartCoroutine(routine);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (c.owner == this && c.root == routine) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
                if (c.owner == this) c.Stop();
        }

        // ---- Invoke by method name ----
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    // Finds and calls the private messages (Awake, Update...) of a script; the lookup is cached per type.
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo mi)) return mi;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) { mi = m; break; }
                cache[(type, name)] = mi;
                return mi;
            }
        }

        internal static bool Has(MonoBehaviour b, string name) { return Find(b.GetType(), name) != null; }

        // Calls the message if the script has it; an exception is printed and does not stop the frame.
        internal static object Send(MonoBehaviour b, string name)
        {
            MethodInfo mi = Find(b.GetType(), name);
            return mi == null ? null : Call(b, mi);
        }
        internal static object Call(object target, MethodInfo mi)
        {
            try { return mi.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen;
        internal bool finished;
        public bool isDone { get { if (!finished && doneWhen != null && doneWhen()) finished = true; return finished; } }
        /// <summary>
        /// Gives only 0 or 1 in this stub, unlike Unity, where progress climbs through intermediate
        /// values while the operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Stored but ignored in this stub; in Unity, setting it to false holds a scene load at 0.9
        /// progress with isDone false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Ignored in this stub, while Unity uses it to order pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Phase phase;
        internal int readyFrame;
        internal float readyTime;
        Coroutine waitingFor;
        AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready(Phase now)
        {
            if (done || phase != now) return false;
            if (waitingFor != null) return false;
            if (operation != null) return operation.isDone;
            if (now == Phase.Fixed) return Engine.fixedSteps >= readyFrame;
            return Time.frameCount >= readyFrame && Time.time >= readyTime;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                Wait(y);
                return;
            }
        }

        void Wait(object y)
        {
            phase = Phase.Update;
            readyFrame = Time.frameCount + 1;
            readyTime = 0f;
            waitingFor = null;
            operation = null;
            if (y is WaitForSeconds s) readyTime = Time.time + s.m_Seconds;
            else if (y is WaitForFixedUpdate) { phase = Phase.Fixed; readyFrame = Engine.fixedSteps + 1; }
            else if (y is WaitForEndOfFrame) { phase = Phase.EndOfFrame; readyFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
            else if (y is Coroutine c) { waitingFor = c; c.waiters.Add(this); }
            else if (y is AsyncOperation op) operation = op;
        }

        void Finish()
        {
            done = true;
            Engine.coroutines.Remove(this);
            foreach (Coroutine w in waiters.ToArray())
                if (!w.done && w.waitingFor == this) { w.waitingFor = null; w.Step(); }
            waiters.Clear();
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
            foreach (Coroutine w in waiters) if (w.waitingFor == this) w.waitingFor = null;
            waiters.Clear();
        }
    }
}
