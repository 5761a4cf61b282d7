// Stand-in for UnityEngine.Object: names, instance ids, Unity's fake-null, Destroy, Instantiate and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		/// <summary>
		/// Can be read and set even after the object is destroyed, where Unity throws
		/// MissingReferenceException.
		/// </summary>
		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		internal Object CloneShallow()
		{
			Object clone = (Object)MemberwiseClone();
			clone.m_InstanceID = ++s_NextInstanceID;
			return clone;
		}

		public override bool Equals(object other)
		{
			return CompareBaseObjects(this, other as Object);
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsAlive = IsAlive(lhs);
			bool rhsAlive = IsAlive(rhs);
			if (!lhsAlive && !rhsAlive)
				return true;
			if (!lhsAlive || !rhsAlive)
				return false;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
				return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj))
				return;
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in PlayerLoop.sceneObjects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
					continue;
				CollectOfType(go, type, result);
			}
			return ToTypedArray(type, result);
		}

		// scene objects, active or not, and the assets Resources has loaded (prefab templates included)
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in PlayerLoop.sceneObjects)
			{
				if (!go.m_Destroyed)
					CollectOfType(go, type, result);
			}
			foreach (Object asset in Resources.LoadedAssets())
			{
				GameObject template = asset as GameObject;
				if (template == null)
				{
					if (type.IsInstanceOfType(asset))
						result.Add(asset);
					continue;
				}
				foreach (Transform t in template.GetComponentsInChildren<Transform>(true))
					CollectOfType(t.gameObject, type, result);
			}
			return ToTypedArray(type, result);
		}

		static void CollectOfType(GameObject go, Type type, List<Object> result)
		{
			if (type.IsInstanceOfType(go))
				result.Add(go);
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					result.Add(c);
			}
		}

		static Object[] ToTypedArray(Type type, List<Object> list)
		{
			Array array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				array.SetValue(list[i], i);
			return (Object[])array;
		}
	}
}
