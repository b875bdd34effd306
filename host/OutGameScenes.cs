// Builds scenes and prefabs in code (owned by one helper).
using UnityEngine;

public static class OutGameScenes
{
	public static void Register()
	{
	}
}
