// Stand-in for Unity's Instantiate: a copy of the hierarchy with each component's serialized fields, references into it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// A nested serializable object at this depth or deeper is not copied: CopyValue hands back
        /// the original instance, so the clone and the original share it. Unity's own serialization
        /// depth limit is ten levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Only GameObjects and Components can be cloned here, because any other Object fails the
        /// Component cast with an InvalidCastException. Unity's Instantiate also copies assets such
        /// as a ScriptableObject or a Material.
        /// </summary>
        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // The game copies objects and components, never assets.
            GameObject source = original as GameObject ?? ((Component)original).m_gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Engine.s_buildDepth++;
            try
            {
                copy = CloneTree(source, map);
            }
            finally
            {
                Engine.s_buildDepth--;
            }
            copy.name = source.name + "(Clone)";
            if (Engine.s_buildDepth == 0)
            {
                Lifecycle.MarkInScene(copy);
                Engine.s_roots.Add(copy);
                Lifecycle.Activate(copy);
            }
            return original is GameObject ? copy : (Object)map[original];
        }

        // A copy outside the scene and without lifecycle calls (layout building).
        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CreateCopies(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            return copy;
        }

        private static GameObject CreateCopies(GameObject source, Transform parentCopy, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.m_activeSelf = source.m_activeSelf;
            copy.m_layer = source.m_layer;
            copy.m_tag = source.m_tag;
            copy.hideFlags = source.hideFlags;
            Transform st = source.m_transform;
            Transform ct = copy.m_transform;
            ct.m_localPosition = st.m_localPosition;
            ct.m_localRotation = st.m_localRotation;
            ct.m_localScale = st.m_localScale;
            if (parentCopy != null)
            {
                ct.m_parent = parentCopy;
                parentCopy.m_children.Add(ct);
            }
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component nc = Lifecycle.Create(c.GetType(), copy);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_children)
            {
                if (!child.m_gameObject.m_destroyed)
                {
                    CreateCopies(child.m_gameObject, ct, map, pairs);
                }
            }
            return copy;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        // Fields Unity would serialize (the inspector's fields): public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(FieldFlags))
                    {
                        if (IsSerialized(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                FieldInfo[] result = list.ToArray();
                s_fields[type] = result;
                return result;
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, 0);
        }

        private static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            if (depth > 0)
            {
                // No arrays of arrays or lists of lists, as in Unity.
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    return false;
                }
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System."))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the copy. Unity serializes
            // such a field as a new default instance, so a Unity clone gets a fresh object there
            // instead.
            if (value == null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            // The runtime type is copied, so a subclass instance held in a field declared as its
            // base class stays a subclass here. Unity serializes by the field's declared type, so
            // its clone gets a base-class object and the subclass's fields are dropped.
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly))
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            if (depth >= MaxDepth || !IsSerializableType(t, 0))
            {
                return value;
            }
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, obj, map, depth + 1);
            return obj;
        }
    }
}
