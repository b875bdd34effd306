// Stand-in for NGUI's EventDelegate: a callback, or a target MonoBehaviour and a method name found by reflection.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool isValid
	{
		get { return mCallback != null || (target != null && !string.IsNullOrEmpty(methodName)); }
	}

	/// <summary>Runs the callback (skipped when its target object is destroyed); true when something ran.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			Object owner = mCallback.Target as Object;
			if (!ReferenceEquals(owner, null) && owner == null)
			{
				return false;
			}
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return false;
		}
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null)
			{
				try
				{
					m.Invoke(target, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
		}
		Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
		return false;
	}

	/// <summary>Runs every delegate of the list (a copy, so callbacks may change the list); one-shot ones are removed.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null)
			{
				continue;
			}
			d.Execute();
			if (d.oneShot)
			{
				list.Remove(d);
			}
		}
	}

	public override string ToString()
	{
		if (mCallback != null)
		{
			return mCallback.Method.Name;
		}
		return target != null ? target.GetType() + "/" + methodName : "[delegate]";
	}
}
