// Stand-in for UnityEngine.Object (Unity 4): names, "destroyed is null", Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextInstanceId = 1;

		string m_Name = "";
		int m_InstanceId = nextInstanceId++;
		// Set once the object is really destroyed (at the end of the frame for Destroy).
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public HideFlags hideFlags { get; set; }

		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceId = nextInstanceId++;
			return copy;
		}

		public int GetInstanceID() { return m_InstanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other) { return this == (other as Object); }
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original)
		{
			return Scene.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Scene.Clone(original, position, rotation);
		}

		// Destroyed at the end of the frame (before WaitForEndOfFrame), as Unity does.
		public static void Destroy(Object obj)
		{
			if (obj) Scene.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj) Scene.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Scene.FindActive(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			// An array of the asked type, as the engine gives, so "as T[]" works on it.
			List<Object> found = new List<Object>(Scene.FindActive(type));
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Scene.FindActive(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
