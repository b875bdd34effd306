// Stand-in for Unity's GameObject: components, activation and messages (engine stand-in; no rendering).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_keep;
		internal bool m_asset;
		Transform m_transform;

		/// <summary>
		/// A plain field here, so any int is kept; Unity's layer property accepts only values from
		/// 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is kept here, while Unity throws when a tag is set that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_asset = Engine.s_assetDepth > 0;
			Engine.s_objects.Add(this);
			if (Engine.s_building > 0)
			{
				Engine.s_built.Add(this);
			}
			m_transform = (Transform)AddComponentRaw(typeof(Transform));
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_activeSelf)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_activeSelf = value;
			Engine.ActiveChanged(this, before);
		}

		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = AddComponentRaw(type);
			if (Engine.Awakes(this))
			{
				Engine.WakeComponent(c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return InChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return InChildren(type, includeInactive).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}


		internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			foreach (Component c in m_components.ToList())
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					yield return c;
				}
			}
			foreach (Transform child in m_transform.m_children.ToList())
			{
				foreach (Component c in child.gameObject.InChildren(type, includeInactive))
				{
					yield return c;
				}
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in m_components.ToList())
			{
				if (c is MonoBehaviour && !c.m_destroyed && Messages.Send(c, methodName, value))
				{
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

	}
}
