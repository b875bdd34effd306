// Helper of the plug-in stand-ins (no vendor counterpart): runs a store's or service's answer at the end of a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class Later
{
	static readonly List<(int frame, Action action)> s_pending = new List<(int, Action)>();

	static Later()
	{
		Engine.FrameEnded += Run;
		Engine.Resetting += () => s_pending.Clear();
	}

	/// <summary>Runs action at the end of the next frame (never within the current one).</summary>
	public static void Do(Action action)
	{
		s_pending.Add((Time.frameCount + 1, action));
	}

	static void Run()
	{
		List<(int frame, Action action)> due = s_pending.FindAll(p => p.frame <= Time.frameCount);
		s_pending.RemoveAll(p => p.frame <= Time.frameCount);
		foreach ((int frame, Action action) p in due)
		{
			try
			{
				p.action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
