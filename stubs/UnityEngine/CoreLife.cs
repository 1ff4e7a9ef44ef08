// Stand-in for the Unity engine: the life-cycle calls (Awake, OnEnable, Start, ...) and messages,
// found by name on the script's own type as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Life
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), List<MethodInfo>> cache = new Dictionary<(Type, string), List<MethodInfo>>();

        // Methods of that name on the type and its bases, the most derived first.
        internal static List<MethodInfo> Methods(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out List<MethodInfo> found)) return found;
            found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition) found.Add(m);
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // The script's own exception is rethrown with its stack, so it stops the whole
                // caller, such as Step, SendMessage or Instantiate; Unity logs an exception from a
                // callback or message and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Calls the parameterless method of that name if the component's type has one.
        internal static object Call(Component c, string name)
        {
            foreach (MethodInfo m in Methods(c.GetType(), name))
            {
                if (m.GetParameters().Length == 0) return Invoke(m, c, null);
            }
            return null;
        }

        internal static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && !c.onEnabled && IsEnabled(c) && c.go.activeInHierarchy) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.onEnabled = true;
            Call(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            c.onEnabled = false;
            Call(c, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.onEnabled) Disable(c);
                Coroutine.StopAll(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        // Sends a message to the scripts of an active object; private methods count, as in the engine.
        internal static bool Deliver(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo chosen = null;
                object[] args = null;
                foreach (MethodInfo m in Methods(c.GetType(), name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        chosen = m;
                        args = new[] { value };
                        break;
                    }
                    if (ps.Length == 0 && chosen == null) chosen = m;
                }
                if (chosen == null) continue;
                any = true;
                Invoke(chosen, c, args);
            }
            return any;
        }

        // Ends an object and its children: OnDisable and OnDestroy first when callbacks are wanted.
        internal static void EndObject(GameObject go, bool callbacks)
        {
            if (go.destroyed) return;
            if (callbacks) EndCallbacks(go);
            if (go.destroyed) return;
            go.transform.Siblings().Remove(go.transform);
            MarkEnded(go);
        }

        static void EndCallbacks(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (c.onEnabled) Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
            }
            foreach (Transform child in go.transform.children.ToArray()) EndCallbacks(child.gameObject);
        }

        static void MarkEnded(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                Coroutine.StopAll(c);
            }
            foreach (Transform child in go.transform.children) MarkEnded(child.gameObject);
        }

        internal static void EndComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (c.onEnabled) Disable(c);
            if (c.awoken) Call(c, "OnDestroy");
            c.go.components.Remove(c);
            c.destroyed = true;
            Coroutine.StopAll(c);
        }
    }
}
