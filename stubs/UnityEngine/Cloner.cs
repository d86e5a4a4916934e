// Stand-in for the Unity engine: Instantiate's deep copy of a GameObject hierarchy (or an asset) by Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object Skip = new object();

        static bool NotSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An asset (ScriptableObject and the like): a field-by-field copy.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(source, map, pairs);
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";

            Transform rt = root.transform;
            if (parent != null) rt.SetParent(parent, false);
            if (placed) { rt.position = position; rt.rotation = rotation; }
            else if (parent == null) { rt.m_LocalPosition = source.transform.position; rt.m_LocalRotation = source.transform.rotation; }
            if (root.inScene && root.activeInHierarchy) Runtime.Activate(root);
            return (Object)map[original];
        }

        // New objects and components for the hierarchy, with names, tags, layers, activity and local placement.
        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, m_Layer = src.m_Layer, activeSelf = src.activeSelf };
            map[src] = go;
            Transform st = src.transform, dt = go.transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Runtime.Attach(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = dt;
                dt.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform)) continue;
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    object value;
                    if (engineType)
                    {
                        if (NotSerialized(f) || f.IsInitOnly && !f.FieldType.IsValueType) continue;
                        value = CopyAny(f.GetValue(src), map, 0);
                    }
                    else
                    {
                        if (!IsSerialized(f)) continue;
                        value = CopySerialized(f.GetValue(src), f.FieldType, map, 0);
                    }
                    if (value != Skip) f.SetValue(dst, value);
                }
            }
        }

        // ---- Unity's serialization rules for the game's own fields ----------------------------------------------

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !NotSerialized(f)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && IsSerializable(f.FieldType);

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static bool IsElement(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsValueType && t.Assembly == engine)
            || IsCustomSerializable(t);

        static bool IsCustomSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? "").StartsWith("System");

        static object CopySerialized(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type)) return Remap(value, map);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Assembly == engine) return value;
            if (depth > 7) return null;
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                var srcArray = value as Array;
                var array = Array.CreateInstance(e, srcArray?.Length ?? 0);
                for (int i = 0; i < array.Length; i++) array.SetValue(CopySerialized(srcArray.GetValue(i), e, map, depth + 1), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (value is IList src) foreach (object item in src) list.Add(CopySerialized(item, e, map, depth + 1));
                return list;
            }
            // A [Serializable] class or struct: a fresh instance of the declared type (never null), its fields copied.
            object copy = Activator.CreateInstance(type, true);
            if (value != null)
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (IsSerialized(f)) f.SetValue(copy, CopySerialized(f.GetValue(value), f.FieldType, map, depth + 1));
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map) =>
            value != null && map.TryGetValue(value, out object copy) ? copy : value;

        // ---- the engine's own component state: every field but [NonSerialized] ones, collections copied -----------

        static object CopyAny(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object _: return Remap(value, map);
                case string _: return value;
                case Delegate _: return Skip;
            }
            Type type = value.GetType();
            if (type.IsValueType || depth > 7) return value;
            if (value is Array srcArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), srcArray.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CopyAny(srcArray.GetValue(i), map, depth + 1);
                    if (item != Skip) array.SetValue(item, i);
                }
                return array;
            }
            if (value is IDictionary dict && type.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict)
                {
                    object v = CopyAny(e.Value, map, depth + 1);
                    if (v != Skip) copy[Remap(e.Key, map)] = v;
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object v = CopyAny(item, map, depth + 1);
                    if (v != Skip) copy.Add(v);
                }
                return copy;
            }
            if (type.Assembly != engine && !IsCustomSerializable(type)) return value;
            object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (NotSerialized(f)) continue;
                    object v = CopyAny(f.GetValue(value), map, depth + 1);
                    if (v != Skip) f.SetValue(clone, v);
                }
            return clone;
        }
    }
}
