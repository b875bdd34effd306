// Stand-in for the audio toolkit's AudioController: a component holding audio items; every live controller's items can be played.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public AudioItem[] audioItems = new AudioItem[0];

	static readonly List<AudioController> s_live = new List<AudioController>();

	static AudioController()
	{
		Engine.Resetting += () =>
		{
			s_live.Clear();
			AudioObject.s_playing.Clear();
		};
	}

	/// <summary>Ids of the audio items playing now (their delay included).</summary>
	public static IEnumerable<string> PlayingIds
	{
		get { return AudioObject.s_playing.Where(o => o.IsPlaying()).Select(o => o.audioID).ToList(); }
	}

	void Awake()
	{
		if (!s_live.Contains(this))
		{
			s_live.Add(this);
		}
	}

	void OnDestroy()
	{
		s_live.Remove(this);
	}

	/// <summary>The item with that id in the live controllers, the latest controller first; null when none has it.</summary>
	public static AudioItem GetAudioItem(string audioID)
	{
		for (int i = s_live.Count - 1; i >= 0; i--)
		{
			AudioController c = s_live[i];
			if (c == null || c.audioItems == null)
			{
				continue;
			}
			foreach (AudioItem item in c.audioItems)
			{
				if (item != null && item.Name == audioID)
				{
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>Plays one clip of the item (chosen at random when it has several) on a new AudioObject; null when the id is unknown.</summary>
	public static AudioObject Play(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		AudioItem item = GetAudioItem(audioID);
		if (item == null)
		{
			Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
			return null;
		}
		AudioSubItem sub = item.subItems != null && item.subItems.Length > 0
			? item.subItems[Random.Range(0, item.subItems.Length)] : null;
		GameObject go = new GameObject("AudioObject:" + audioID);
		DontDestroyOnLoad(go);
		AudioObject obj = go.AddComponent<AudioObject>();
		obj.Begin(audioID, item, sub, volume, delay, startTime);
		return obj;
	}

	public static bool IsPlaying(string audioID)
	{
		return AudioObject.s_playing.Any(o => o.audioID == audioID && o.IsPlaying());
	}

	public static void Stop(string audioID, float fadeOut = 0f)
	{
		foreach (AudioObject o in AudioObject.s_playing.ToArray())
		{
			if (o.audioID == audioID)
			{
				o.Stop(fadeOut);
			}
		}
	}

	public static void StopAll(float fadeOut = 0f)
	{
		foreach (AudioObject o in AudioObject.s_playing.ToArray())
		{
			o.Stop(fadeOut);
		}
	}

	/// <summary>Would free the item's clip data; clips here hold no data, so nothing is freed.</summary>
	public static void UnloadAudioClip(string audioID)
	{
	}
}
