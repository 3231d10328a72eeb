// Stand-in for the copying Unity does in Instantiate: the whole hierarchy of a GameObject with its
// components is copied, serialized fields by value, and references that point inside the original
// hierarchy are pointed at the copy. Awake and OnEnable run at once on the live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if ((object)original == null || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var component = original as Component;
            var go = original as GameObject ?? (component != null ? component.gameObject : null);
            if (go == null)
            {
                var copy = (Object)CopyValue(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
                copy.name = original.name + "(Clone)";
                var asset = copy as ScriptableObject;
                if (asset != null)
                    ScriptableObject.Enable(asset);
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CreateHierarchy(go, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            clone.name = go.name + "(Clone)";

            SceneData scene = parent != null ? parent.gameObject.m_Scene : (Engine.s_CreatingAssets ? null : SceneManager.s_Active);
            SceneManager.SetSceneRecursive(clone, scene);
            if (parent != null)
            {
                clone.transform.m_Parent = parent;
                parent.m_Children.Add(clone.transform);
            }
            if (clone.IsLive)
                Engine.Activate(clone);
            return component != null ? (Object)map[component] : clone;
        }

        static GameObject CreateHierarchy(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name, (SceneData)null);
            map[original] = clone;
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.isStatic = original.isStatic;
            clone.m_ActiveSelf = original.m_ActiveSelf;
            foreach (var c in original.m_Components.Where(c => !c.m_Destroyed))
            {
                Component copy;
                if (c is Transform && c.GetType() == typeof(Transform))
                    copy = clone.transform;
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.AttachComponent(copy);
                }
                map[c] = copy;
                var t = c as Transform;
                if (t != null)
                {
                    var ct = (Transform)copy;
                    ct.m_LocalPosition = t.m_LocalPosition;
                    ct.m_LocalRotation = t.m_LocalRotation;
                    ct.m_LocalScale = t.m_LocalScale;
                }
            }
            foreach (var child in original.transform.m_Children.Where(c => !c.m_Destroyed))
            {
                var childClone = CreateHierarchy(child.gameObject, map);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        /// <summary>
        /// Fields Unity would serialize (public or [SerializeField], not [NonSerialized], no delegates);
        /// every field of a stand-in type, since those hold the engine's own state.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized)
                        continue;
                    // Readonly fields pass this test, and CopyFields copies them through
                    // reflection, which Unity's serializer does not do; in Unity such a field
                    // keeps the value its constructor gave it.
                    if (engineType || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
                }
            }
        }

        /// <summary>
        /// What Unity's serializer gives a new component or asset: serialized fields left null get an
        /// empty string, array or list, or a new instance of their [Serializable] class.
        /// </summary>
        internal static void InitSerializedFields(object target, int depth)
        {
            if (depth > 7)
                return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                if (f.GetValue(target) != null || f.IsInitOnly || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || f.DeclaringType.Assembly == typeof(Object).Assembly && !f.IsPublic)
                    continue;
                object value = null;
                if (type == typeof(string))
                    value = "";
                else if (type.IsArray)
                    value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(type);
                else if (type.IsClass && !type.IsAbstract && type.IsSerializable && !type.IsGenericTypeDefinition
                    && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(type, true);
                    InitSerializedFields(value, depth + 1);
                }
                if (value != null)
                    f.SetValue(target, value);
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, false));
        }

        /// <summary>A lambda's captured values: copied with the listener, as a persistent call's target and argument would be.</summary>
        static bool IsClosure(object target)
        {
            return target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool root)
        {
            if (value == null)
                return null;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
                return value;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Object && !root)
                return value;
            var del = value as Delegate;
            if (del != null)
            {
                Delegate result = null;
                foreach (var d in del.GetInvocationList())
                {
                    object target;
                    if (d.Target != null && (map.TryGetValue(d.Target, out target) || IsClosure(d.Target) && (target = CopyValue(d.Target, map, true)) != null))
                        result = Delegate.Combine(result, Delegate.CreateDelegate(d.GetType(), target, d.Method));
                    else
                        result = Delegate.Combine(result, d);
                }
                return result;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, false), i);
                return copy;
            }
            // Dictionaries are copied entry by entry, though Unity's serializer skips Dictionary
            // fields, so in Unity the copy keeps whatever its field initializer made.
            if (value is IDictionary)
            {
                var dict = (IDictionary)value;
                var copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in dict)
                    copy[CopyValue(e.Key, map, false)] = CopyValue(e.Value, map, false);
                return copy;
            }
            if (value is IList && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value)
                    copy.Add(CopyValue(item, map, false));
                return copy;
            }
            if (root || type.IsSerializable || type.Assembly == typeof(Object).Assembly)
            {
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    return value;
                var copy = Activator.CreateInstance(type, true);
                // Registering the copy in the map keeps shared instances shared, and cycles
                // closed, in the copy; Unity stores plain [Serializable] classes inline, so two
                // fields holding one instance get two separate instances after Instantiate.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
