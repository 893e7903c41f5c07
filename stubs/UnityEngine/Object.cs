// Stand-in for the Unity engine: Object with Unity's null semantics, Instantiate as a deep copy, Destroy at
// frame end, FindObjectOfType(s), DontDestroyOnLoad; and ScriptableObject.
// Written for this project from how the game's scripts call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name;
		internal bool destroyed;
		internal bool destroyQueued;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID() { return _id; }

		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return _id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0) Engine.DestroyLater(obj, t);
			else if (!obj.destroyQueued) { obj.destroyQueued = true; Engine.QueueDestroy(obj); }
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object or a component on a child marks its root as kept in this stub, while
			// Unity applies DontDestroyOnLoad only to root objects and warns for the others.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, position, rotation);
		}

		static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				Object copy = (Object)CloneFields(original, new Dictionary<object, object>(), null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = Engine.Batch(() =>
			{
				GameObject c = sourceGo.CloneHierarchy(map, parent);
				c.name = sourceGo.name + "(Clone)";
				if (position.HasValue) c.transform.position = position.Value;
				if (rotation.HasValue) c.transform.rotation = rotation.Value;
				foreach (var pair in map.ToList())
					if (pair.Value is Component comp && !(comp is Transform))
						CopyFields(pair.Key, comp, map);
				return c;
			});
			return original is GameObject ? clone : (Object)map[original];
		}

		internal static IEnumerable<FieldInfo> InstanceFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static object CloneFields(object source, Dictionary<object, object> map, object target)
		{
			if (target == null)
			{
				target = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(source.GetType());
				map[source] = target;
			}
			CopyFields(source, target, map);
			return target;
		}

		/// Copies a component's fields; references into the copied hierarchy point into the copy, lists and
		/// serializable objects are copied, other references are shared.
		internal static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			// Every instance field is copied, private and non-serialized ones included, unlike
			// Unity's Instantiate, which copies only serialized fields and leaves the others at
			// their defaults.
			foreach (FieldInfo f in InstanceFields(source.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly && f.DeclaringType.Namespace == "UnityEngine" && !f.DeclaringType.IsSubclassOf(typeof(Component)))
					continue;
				if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour))
					continue;
				f.SetValue(target, CopyValue(f.GetValue(source), map));
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Type t = value.GetType();
			if (value is Object || t.IsPrimitive || t.IsEnum || value is string || value is Delegate || t.IsValueType && t.Namespace == "UnityEngine")
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType)
			{
				object copy = t.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				if (!t.IsValueType) map[value] = copy;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, CopyValue(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
	}
}
