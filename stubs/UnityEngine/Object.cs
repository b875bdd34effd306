// Stand-in for Unity's Object: names, destroyed-as-null, Destroy, Instantiate and Find (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name = string.Empty;
		internal bool m_destroyed;

		public Object()
		{
			Engine.s_all.Add(this);
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb)
			{
				return la == lb;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return !Alive(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			if (Alive(obj) && !Engine.s_pendingDestroy.Contains(obj))
			{
				Engine.s_pendingDestroy.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.m_keep = true;
			}
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone(original, t =>
			{
				t.position = position;
				t.rotation = rotation;
			});
			return o;
		}

		static Object Clone(Object original, Action<Transform> place)
		{
			if (!Alive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Cloner.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.s_suspend++;
			GameObject root;
			try
			{
				root = Cloner.CloneTree(srcGo, null, map);
				root.name = srcGo.name + "(Clone)";
				root.transform.m_localPosition = srcGo.transform.position;
				root.transform.m_localRotation = srcGo.transform.rotation;
				if (place != null)
				{
					place(root.transform);
				}
				foreach (KeyValuePair<Object, Object> p in map)
				{
					if (p.Key is Component src)
					{
						((Component)p.Value).CopyFrom(src, map);
					}
				}
			}
			finally
			{
				Engine.s_suspend--;
			}
			if (Engine.s_suspend == 0 && Engine.s_building == 0 && !root.m_asset)
			{
				Engine.Activate(root);
			}
			return map[original];
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindLive(type).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindLive(type).ToList();
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				a.SetValue(found[i], i);
			}
			return (Object[])a;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}
	}

	/// <summary>Copies what Unity would serialize, re-pointing references into the cloned hierarchy.</summary>
	internal static class Cloner
	{
		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null)
			{
				go.transform.AttachTo(parent);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform)
				{
					continue;
				}
				map[c] = go.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in src.transform.m_children.ToList())
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type type)
		{
			if (!s_fields.TryGetValue(type, out FieldInfo[] list))
			{
				List<FieldInfo> l = new List<FieldInfo>();
				for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						{
							continue;
						}
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
						{
							continue;
						}
						if (Serializable(f.FieldType))
						{
							l.Add(f);
						}
					}
				}
				list = s_fields[type] = l.ToArray();
			}
			return list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			// A list of lists or an array of lists passes this check, though Unity's serializer
			// does not serialize such nested containers.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType)
			{
				return false;
			}
			if (t.Assembly == typeof(Object).Assembly)
			{
				return t.IsValueType;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, 0));
			}
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the clone, whereas Unity's serializer fills a null field
			// of a serializable class type with a new instance.
			if (value == null || type.IsPrimitive || type.IsEnum || type == typeof(string))
			{
				return value;
			}
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (value is Array arr)
			{
				Type et = type.GetElementType();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					copy.SetValue(Copy(arr.GetValue(i), et, map, depth), i);
				}
				return copy;
			}
			if (value is IList list)
			{
				Type et = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object e in list)
				{
					copy.Add(Copy(e, et, map, depth));
				}
				return copy;
			}
			// Once depth passes 7, the nested instance is returned as is, so the source and the
			// clone share it; Unity's serializer copies nested classes down to a limit of 10
			// levels.
			if (type.IsValueType || depth > 7)
			{
				return value;
			}
			Type vt = value.GetType();
			object plain = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
			foreach (FieldInfo f in Fields(value.GetType()))
			{
				f.SetValue(plain, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
			}
			return plain;
		}
	}
}
