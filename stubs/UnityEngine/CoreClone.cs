// Stand-in for the Unity engine: Instantiate's copy of an object, its hierarchy and the
// components' serialized fields, with references inside the copied hierarchy pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Clone
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Engine = typeof(Object).Assembly;

        internal static Object Make(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                Object asset = (Object)New(original.GetType());
                CopyFields(original, asset, map, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject root = Build(src, map, null);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    Component copy = (Component)pair.Value;
                    if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                    CopyFields(c, copy, map, 0);
                }
            }
            root.name = src.name + "(Clone)";
            root.transform.position = src.transform.position;
            root.transform.rotation = src.transform.rotation;
            root.building = false;
            if (root.activeInHierarchy) Life.Activate(root);
            return (Object)map[original];
        }

        static GameObject Build(GameObject src, Dictionary<object, object> map, Transform parent)
        {
            GameObject go = new GameObject(src.name);
            if (parent == null) go.building = true; else go.transform.SetParent(parent, false);
            go.activeFlag = src.activeFlag;
            if (src.transform is RectTransform) go.transform.ReplaceWith(new RectTransform());
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) Build(child.gameObject, map, go.transform);
            return go;
        }

        static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
            return Activator.CreateInstance(t, true);
        }

        // Engine types keep all their state; scripts keep public and [SerializeField] fields.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = t.Assembly == Engine;
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            // Jagged arrays and lists of arrays or lists pass these checks when their innermost
            // element type does, so they get copied; Unity's serializer skips such nested
            // containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.Assembly == Engine || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer gives a null field of a
            // plain serializable class a new default instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == Engine)) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in list) nl.Add(CopyValue(item, map, depth));
                return nl;
            }
            if (depth >= 10) return null;
            object copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
