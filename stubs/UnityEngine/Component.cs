// Stand-in for Unity's Component, Behaviour and MonoBehaviour: life-cycle messages and coroutines (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}


		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren(type, includeInactive);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		/// <summary>Advances the engine's own timing (animations, particles) once a frame.</summary>
		internal virtual void Tick()
		{
		}

		/// <summary>Copies the engine's own state of a component being cloned (scripts: their serialized fields).</summary>
		internal virtual void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			Cloner.CopyFields(src, this, map);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_enableCalled;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (value == m_enabled)
				{
					return;
				}
				m_enabled = value;
				if (m_awoken && !m_destroyed && m_gameObject.activeInHierarchy)
				{
					if (value)
					{
						Engine.EnableComponent(this);
					}
					else
					{
						Engine.DisableComponent(this);
					}
				}
			}
		}

		internal virtual void OnEngineEnable()
		{
		}

		internal virtual void OnEngineDisable()
		{
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			m_enabled = ((Behaviour)src).m_enabled;
			base.CopyFrom(src, map);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value != null ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Coroutines.Start(this, e, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, c => c.m_method == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, c => c.m_stack.Count > 0 && c.m_stack.ToArray()[c.m_stack.Count - 1] == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(this, c => true);
		}



	}

	/// <summary>Finds message methods by name on any access level, the most-derived declaration first.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int args)
		{
			if (s_cache.TryGetValue((type, name, args), out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == args)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_cache[(type, name, args)] = found;
			return found;
		}

		/// <summary>Calls the message if the component has it; a returned IEnumerator starts as a coroutine.</summary>
		internal static bool Send(Component c, string name, object arg, bool lifeCycle = false)
		{
			MethodInfo m = null;
			if (lifeCycle)
			{
				m = Find(c.GetType(), name, 0);
				if (m == null)
				{
					return false;
				}
			}
			else if (arg != null)
			{
				m = Find(c.GetType(), name, 1);
			}
			if (m == null)
			{
				m = Find(c.GetType(), name, 0);
				arg = null;
			}
			if (m == null)
			{
				m = Find(c.GetType(), name, 1);
			}
			if (m == null)
			{
				return false;
			}
			object result;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			// Any message returning an IEnumerator runs as a coroutine, Update included; Unity
			// accepts this from Start but reports an error for Update.
			if (result is IEnumerator routine && c is MonoBehaviour mb)
			{
				mb.StartCoroutine(routine);
			}
			return true;
		}
	}
}
