// Stand-in for Unity's serializer as Instantiate uses it: fresh components (their field initialisers run),
// then the serialized fields copied; references into the copied hierarchy point to the copies, others stay;
// [Serializable] classes, arrays and List<T> are copied deep. Awake waits until the whole copy is wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Serializer
    {
        const int MaxDepth = 10;
        static readonly object Skip = new object();

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            Player.BeginBuild();
            try
            {
                GameObject copy = CopyHierarchy(source, copies);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in copies)
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, copies, 0);
                }
            }
            finally
            {
                Player.EndBuild();
            }
            return copies[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.isActive = source.isActive;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                Component fresh = (Component)Activator.CreateInstance(component.GetType(), true);
                fresh.gameObject = copy;
                copy.components.Add(fresh);
                copies[component] = fresh;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> copies, int depth)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field)) continue;
                    object value = Copy(field.GetValue(source), copies, depth);
                    if (value != Skip) field.SetValue(target, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        static object Copy(object value, Dictionary<Object, Object> copies, int depth)
        {
            // A null stays null, while Unity gives a null [Serializable] class, array or List<T>
            // field a new empty value.
            if (value == null) return null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return copies.TryGetValue(obj, out copy) ? copy : obj;
            }
            Type type = value.GetType();
            // Every value type is copied as it is, while Unity serializes only primitives, enums,
            // its own structs and [Serializable] structs.
            if (type.IsValueType || value is string) return value;
            if (depth >= MaxDepth) return null;
            // Arrays of arrays and lists of lists are copied too, which Unity does not serialize.
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = Copy(array.GetValue(i), copies, depth + 1);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object copy = Copy(element, copies, depth + 1);
                    list.Add(copy == Skip ? null : copy);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, copies, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
