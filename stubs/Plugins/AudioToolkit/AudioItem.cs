// Stand-in for the audio toolkit's AudioItem and AudioSubItem: an audio id and its clips.
using System;
using UnityEngine;

[Serializable]
public class AudioItem
{
	/// <summary>The audio id the game plays it by.</summary>
	public string Name;
	public AudioSubItem[] subItems = new AudioSubItem[0];
	/// <summary>A looping item (menu music) plays until stopped.</summary>
	public bool Loop;
	public float Volume = 1f;

	public AudioItem() { }

	public AudioItem(string name, params AudioClip[] clips)
	{
		Name = name;
		subItems = new AudioSubItem[clips.Length];
		for (int i = 0; i < clips.Length; i++)
		{
			subItems[i] = new AudioSubItem { Clip = clips[i] };
		}
	}
}

[Serializable]
public class AudioSubItem
{
	public AudioClip Clip;
	public float Volume = 1f;
}
