// Stand-in for the engine (UnityEngine): the object model. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return instanceId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, (Vector3?)position, (Quaternion?)rotation);
		}

		/// <summary>A missing position or rotation is the original's.</summary>
		static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original is GameObject go) return Cloner.Clone(go, position, rotation);
			if (original is Component c) return ((GameObject)Cloner.Clone(c.gameObject, position, rotation)).GetComponent(c.GetType());
			// A null original reaches CloneAsset here and fails with a NullReferenceException,
			// where the engine throws an ArgumentException for a null original.
			return original.CloneAsset();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.LiveObjects(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>(Engine.LiveObjects(type));
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}

	/// <summary>
	/// Instantiate: clones a GameObject hierarchy with its components and their public and
	/// [SerializeField] fields; references into the original hierarchy point into the clone.
	/// </summary>
	static class Cloner
	{
		public static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(original, null, map);
			root.name = original.name + "(Clone)";
			root.transform.position = position ?? original.transform.position;
			root.transform.rotation = rotation ?? original.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, pair.Value, src.GetType(), map);
			}
			Engine.ActivateTree(root.transform);
			return root;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.activeSelfRaw = original.activeSelf;
			map[original] = copy;
			Transform t = copy.transform;
			map[original.transform] = t;
			if (parent != null) t.SetParentRaw(parent);
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component nc = copy.AddComponentRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabledRaw = b.enabled;
				else if (c is Collider col) ((Collider)nc).enabledRaw = col.enabled;
				else if (c is Renderer r) ((Renderer)nc).enabledRaw = r.enabled;
				map[c] = nc;
			}
			foreach (Transform child in original.transform.children)
				CloneTree(child.gameObject, t, map);
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		/// <summary>
		/// As the engine's serialization does, a script's serialized strings, lists, arrays and
		/// plain serializable objects are never null: they start empty.
		/// </summary>
		internal static void FillSerializedDefaults(object target, Type type, int depth)
		{
			if (depth > 6) return;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(target, "");
					else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
					else if (!ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.GetCustomAttribute<SerializableAttribute>() != null
						&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object value = Activator.CreateInstance(ft, true);
						FillSerializedDefaults(value, ft, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
				}
			}
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
		{
			// A null field stays null in the clone, where the engine's serializer gives a null
			// field of a serializable class a new instance.
			if (value == null) return null;
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, type.GetGenericArguments()[0], map));
				return list;
			}
			if (type.GetCustomAttribute<SerializableAttribute>() != null && !(value is IDictionary))
			{
				bool constructed = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
				object copy = constructed ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map));
						else if (!constructed && !f.IsInitOnly) f.SetValue(copy, f.GetValue(value));
					}
				return copy;
			}
			// Dictionaries and objects of types without the Serializable attribute pass by
			// reference, so the clone shares them with the original; the engine does not serialize
			// such fields, so its clone keeps the field's initial value instead.
			return value;
		}
	}
}
