// Part of the Unity engine stand-in: what Unity's serializer does for scenes and prefabs.
// Instantiate copies a GameObject with its components and their serialized field values (references
// inside the copied hierarchy point at the copies). Filling stands in for scene and prefab data that
// is not written: a null serialized field of an engine-object type gets a default (see Fill).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const int MaxFillDepth = 3;
        const int MaxCopyDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> s_GameTypes = new Dictionary<string, Type>();

        internal static bool IsEngineType(Type type) { return type.Assembly == typeof(Object).Assembly; }

        // The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            s_Fields[type] = fields = list.ToArray();
            return fields;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly) yield return f;
                }
            }
        }

        internal static Type FindGameType(string name)
        {
            Type type;
            if (s_GameTypes.TryGetValue(name, out type)) return type;
            var candidates = EngineHost.GameAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => (t.Name == name || t.FullName == name) && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition);
            type = candidates.OrderBy(t => t.Namespace == null ? 0 : 1).FirstOrDefault();
            s_GameTypes[name] = type;
            return type;
        }

        internal static object NewInstance(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        // --- Filling ---

        // Gives each null serialized field of the component the default that scene data would have given it.
        internal static void Fill(object target, int depth)
        {
            if (target == null) return;
            var owner = target as Component;
            foreach (var field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                var value = DefaultFor(field.FieldType, field.Name, owner, depth);
                if (value != null) field.SetValue(target, value);
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static object DefaultFor(Type type, string fieldName, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type.IsValueType || type.IsGenericTypeDefinition) return null;
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null || depth >= MaxFillDepth) return null;
                var child = new GameObject(fieldName);
                child.m_Filled = true;
                child.m_ActiveSelf = false;
                child.transform.SetParent(owner.transform, false);
                Component component = type == typeof(GameObject) || type == typeof(Transform) ? child.transform : child.AddComponent(type);
                FillObject(child, depth + 1);
                child.m_ActiveSelf = true;
                if (child.activeInHierarchy) EngineHost.Activate(child);
                if (type == typeof(GameObject)) return child;
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = (ScriptableObject)NewInstance(type);
                asset.name = fieldName;
                if (depth < MaxFillDepth) Fill(asset, depth + 1);
                asset.EngineCreate();
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Placeholder(type, fieldName);
            if (type.IsDefined(typeof(SerializableAttribute), false) && depth < MaxFillDepth && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var value = Activator.CreateInstance(type);
                FillPlain(value, owner, depth + 1);
                return value;
            }
            return null;
        }

        internal static void FillPlain(object target, Component owner, int depth)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                var value = DefaultFor(field.FieldType, field.Name, owner, depth);
                if (value != null) field.SetValue(target, value);
            }
        }

        internal static void FillObject(GameObject go, int depth)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!IsEngineType(c.GetType())) Fill(c, depth);
            }
        }

        // A blank asset (texture, sprite, clip, material, ...) named after what asked for it.
        internal static Object Placeholder(Type type, string name)
        {
            var asset = (Object)NewInstance(type);
            asset.name = name;
            return asset;
        }

        // --- Instantiate ---

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var component = original as Component;
            if (go == null && component == null) return CloneAsset(original);
            var source = go ?? component.gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.m_IsAsset = false;
            SceneManagement.SceneManager.AddRoot(copy);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map)
            {
                var from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (source.m_ActiveSelf) copy.SetActive(true);
            return go != null ? (Object)copy : map[component];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            copy.m_ActiveSelf = false;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var clone = (Component)NewInstance(c.GetType());
                clone.m_GameObject = copy;
                copy.m_Components.Add(clone);
                EngineHost.Register(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.m_IsAsset = false;
                childCopy.m_ActiveSelf = child.gameObject.m_ActiveSelf;
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            var behaviour = from as Behaviour;
            if (behaviour != null) ((Behaviour)to).enabled = behaviour.enabled;
            var fields = IsEngineType(from.GetType()) ? AllFields(from.GetType()) : SerializedFields(from.GetType());
            foreach (var field in fields)
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            var obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (depth >= MaxCopyDepth) return null;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate) && !(value is IEnumerable))
            {
                var copy = NewInstance(type);
                foreach (var field in SerializedFields(type)) field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        static Object CloneAsset(Object original)
        {
            if (original is Material) return new Material((Material)original) { name = original.name + "(Clone)" };
            var copy = (Object)NewInstance(original.GetType());
            var fields = IsEngineType(original.GetType()) ? AllFields(original.GetType()) : SerializedFields(original.GetType());
            foreach (var field in fields) field.SetValue(copy, CopyValue(field.GetValue(original), new Dictionary<Object, Object>(), 0));
            copy.name = original.name + "(Clone)";
            var asset = copy as ScriptableObject;
            if (asset != null) asset.EngineCreate();
            return copy;
        }
    }
}
