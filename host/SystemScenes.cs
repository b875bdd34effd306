// Builds scenes and prefabs in code (owned by one helper).
using UnityEngine;

public static class SystemScenes
{
	public static void Register()
	{
	}
}
