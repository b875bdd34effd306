// Stand-in for Unity's coroutines, WaitForSeconds and AsyncOperation (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone
		{
			get { return m_done; }
		}

		public float progress
		{
			// Jumps straight from 0 to 1 when the load finishes; Unity reports fractional progress
			// while loading.
			get { return m_done ? 1f : 0f; }
		}

	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal int m_resumeFrame;
		internal float m_resumeTime;
		internal object m_waitFor;
	}

	internal static class Coroutines
	{
		internal static List<Coroutine> s_list = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_method = method };
			c.m_stack.Push(routine);
			s_list.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_list.ToArray())
			{
				if (c.m_owner == (object)owner && !c.m_done && which(c))
				{
					c.m_done = true;
					s_list.Remove(c);
				}
			}
		}

		/// <summary>Runs every coroutine whose wait is over (once per frame, after Update).</summary>
		internal static void RunFrame()
		{
			foreach (Coroutine c in s_list.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				if (!Object.Alive(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.m_done = true;
					s_list.Remove(c);
					continue;
				}
				if (Ready(c))
				{
					Advance(c);
				}
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.m_resumeFrame || Time.time + 1e-5f < c.m_resumeTime)
			{
				return false;
			}
			if (c.m_waitFor is AsyncOperation op)
			{
				return op.m_done;
			}
			if (c.m_waitFor is Coroutine other)
			{
				return other.m_done;
			}
			return true;
		}

		static void Advance(Coroutine c)
		{
			c.m_waitFor = null;
			c.m_resumeTime = 0f;
			while (c.m_stack.Count > 0 && !c.m_done)
			{
				IEnumerator e = c.m_stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					more = false;
					c.m_stack.Clear();
					break;
				}
				if (c.m_done)
				{
					return;
				}
				if (!more)
				{
					c.m_stack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w)
				{
					c.m_resumeTime = Time.time + w.m_seconds;
				}
				else if (y is AsyncOperation || y is Coroutine)
				{
					c.m_waitFor = y;
					if (Ready(c))
					{
						c.m_resumeFrame = 0;
					}
				}
				return;
			}
			c.m_done = true;
			s_list.Remove(c);
		}
	}
}
