// Stand-in for Unity's Instantiate: clones a hierarchy, copying the fields Unity serialises and remapping references to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component)
				source = ((Component)original).m_GameObject;
			if (source == null)
				return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneTree(source, map, sources);
			foreach (Component c in sources)
				CopyFields(c, (Component)map[c], map);
			root.name = source.name + "(Clone)";
			if (placed)
			{
				root.m_Transform.localPosition = position;
				root.m_Transform.localRotation = rotation;
			}
			PlayerLoop.AddToScene(root);
			return map[original];
		}

		static Object CloneAsset(Object original)
		{
			Material material = original as Material;
			Object clone = material != null ? new Material(material) : original.CloneShallow();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			Transform t = go.m_Transform;
			t.localPosition = source.m_Transform.localPosition;
			t.localRotation = source.m_Transform.localRotation;
			t.localScale = source.m_Transform.localScale;
			map[source] = go;
			map[source.m_Transform] = t;
			foreach (Component c in source.m_Components)
			{
				if (c.m_Destroyed || c is Transform)
					continue;
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(clone);
				if (c is Behaviour)
					((Behaviour)clone).m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = clone;
				sources.Add(c);
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
					continue;
				GameObject childClone = CloneTree(child.m_GameObject, map, sources);
				childClone.m_Transform.m_Parent = t;
				t.m_Children.Add(childClone.m_Transform);
			}
			return go;
		}

		static void CopyFields(Component source, Component clone, Dictionary<Object, Object> map)
		{
			if (source is MonoBehaviour)
			{
				foreach (FieldInfo f in Serialization.SerializedFields(source.GetType()))
					f.SetValue(clone, Serialization.Copy(f.GetValue(source), f.FieldType, map, 0));
			}
			else
			{
				foreach (FieldInfo f in Serialization.EngineFields(source.GetType()))
					f.SetValue(clone, CopyEngineValue(f.GetValue(source), map));
			}
		}

		// engine components keep their state in private fields: copy them all, collections copied, references remapped
		static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if ((object)o != null)
				return Remap(o, map);
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyEngineValue(source.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CopyEngineValue(item, map));
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return Activator.CreateInstance(type, value);
			return value;
		}

		internal static Object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object clone;
			return map != null && map.TryGetValue(o, out clone) ? clone : o;
		}
	}

	// which fields Unity serialises, and what a serialised field holds when nothing was set (never null but for objects)
	internal static class Serialization
	{
		const int MaxDepth = 7;

		static Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
		static Dictionary<Type, FieldInfo[]> s_Engine = new Dictionary<Type, FieldInfo[]>();

		// public or [SerializeField] instance fields of a script (below MonoBehaviour) or of a [Serializable] class
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Serialized.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
						list.Add(f);
				}
			}
			fields = list.ToArray();
			s_Serialized[type] = fields;
			return fields;
		}

		// every instance field of an engine component, below Component and Behaviour
		internal static FieldInfo[] EngineFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Engine.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			fields = list.ToArray();
			s_Engine[type] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type t, bool collectionAllowed)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return collectionAllowed && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return collectionAllowed && IsSerializable(t.GetGenericArguments()[0], false);
			if (t.Namespace == "UnityEngine")
				return true;
			if (t.IsAbstract || t.IsInterface || t.IsGenericType || IsSystemType(t))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsSystemType(Type t)
		{
			return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
		}

		static bool IsPlainSerializableClass(Type t)
		{
			return !t.IsValueType && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t, false);
		}

		// what Unity's serializer leaves in a field that held nothing
		internal static object DefaultFor(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(t);
			if (IsPlainSerializableClass(t) && depth < MaxDepth)
			{
				object instance = New(t);
				FillNulls(instance, depth + 1);
				return instance;
			}
			return null;
		}

		// a new instance as Unity's serializer makes it: by the parameterless constructor, or without any constructor run
		static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void FillNulls(object target, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				object value = f.GetValue(target);
				if (value == null)
				{
					f.SetValue(target, DefaultFor(f.FieldType, depth));
				}
				else if (IsPlainSerializableClass(f.FieldType) && depth < MaxDepth)
				{
					FillNulls(value, depth + 1);
				}
				else if (value is IList && !(value is Array && f.FieldType.GetElementType().IsValueType))
				{
					IList list = (IList)value;
					Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] == null)
							list[i] = DefaultFor(element, depth);
						else if (IsPlainSerializableClass(element) && depth < MaxDepth)
							FillNulls(list[i], depth + 1);
					}
				}
			}
		}

		// the value a clone gets for a serialised field
		internal static object Copy(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return DefaultFor(declared, depth);
			Object o = value as Object;
			if ((object)o != null)
				return Cloner.Remap(o, map);
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || type == typeof(string))
				return value;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array source = (Array)value;
				Array copy = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(Copy(source.GetValue(i), element, map, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(Copy(item, element, map, depth));
				return copy;
			}
			// A reference type from UnityEngine that is not an Object, such as an AnimationCurve,
			// is shared between original and clone here, while Unity's serializer gives the clone
			// its own copy.
			if (type.Namespace == "UnityEngine")
				return value;
			if (depth >= MaxDepth)
				return null;
			object clone = New(type);
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(clone, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
			return clone;
		}
	}
}
