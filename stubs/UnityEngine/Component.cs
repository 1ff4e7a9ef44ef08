// Stand-in for the Unity engine: components, behaviours, scripts, scriptable objects and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (go == null || !awoken || !go.activeInHierarchy) return;
                if (value) Life.Enable(this); else Life.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; the host resumes it frame by frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Host.coroutines.Add(co);
            Coroutine.Advance(co);
            return co;
        }

        public void StopAllCoroutines() { Coroutine.StopAll(this); }
    }

    public class ScriptableObject : Object { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame = -1;
        internal float waitUntil;
        internal Coroutine waitFor;

        internal static void StopAll(Component owner)
        {
            foreach (Coroutine co in Host.coroutines.ToArray())
            {
                if (co.owner == (object)owner) co.Finish(false);
            }
        }

        internal void Finish(bool resumeWaiters = false)
        {
            if (done) return;
            done = true;
            Host.coroutines.Remove(this);
            if (!resumeWaiters) return;
            foreach (Coroutine co in Host.coroutines.ToArray())
            {
                if (co.waitFor == this)
                {
                    co.waitFor = null;
                    Advance(co);
                }
            }
        }

        // Runs the routine until it yields something that makes it wait.
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                // An exception thrown inside the routine leaves this loop and reaches the caller
                // of StartCoroutine or Step, and the coroutine stays listed and not done; Unity
                // instead logs such an exception and ends the coroutine.
                bool more = top.MoveNext();
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.Finish(true);
                    continue;
                }
                object y = top.Current;
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    co.waitFor = other;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFrame = Time.frameCount;
                co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
        }

        // One resume pass of the frame: every coroutine whose wait is over moves on.
        internal static void ResumeAll()
        {
            foreach (Coroutine co in Host.coroutines.ToArray())
            {
                if (co.done || co.waitFor != null) continue;
                if (Time.frameCount > co.waitFrame && Time.time + 1e-5f >= co.waitUntil) Advance(co);
            }
        }
    }
}
