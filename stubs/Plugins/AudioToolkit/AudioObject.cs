// Stand-in for the audio toolkit's AudioObject: one playing sound, silent, lasting its clip's length after its delay.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	internal static readonly List<AudioObject> s_playing = new List<AudioObject>();

	public string audioID;
	public AudioItem audioItem;
	public AudioSubItem subItem;
	public AudioClip clip;
	public float clipLength;
	public float delay;

	float mVolume = 1f;
	float mBegin;
	float mStartOffset;
	float mStopAt = float.MaxValue;
	bool mStopped;

	public float volume
	{
		get { return mVolume; }
		set { mVolume = value; }
	}

	static float Now
	{
		get { return Time.realtimeSinceStartup; }
	}

	internal void Begin(string id, AudioItem item, AudioSubItem sub, float vol, float delaySeconds, float startTime)
	{
		audioID = id;
		audioItem = item;
		subItem = sub;
		clip = sub != null ? sub.Clip : null;
		clipLength = clip != null ? clip.length : 0f;
		delay = delaySeconds;
		mVolume = vol;
		mBegin = Now + delaySeconds;
		mStartOffset = Mathf.Clamp(startTime, 0f, clipLength);
		s_playing.Add(this);
	}

	/// <summary>Seconds into the clip: 0 during the delay, then the time played (from the start time).</summary>
	public float audioTime
	{
		get
		{
			float t = Now - mBegin;
			if (t <= 0f)
			{
				return mStartOffset;
			}
			t += mStartOffset;
			if (audioItem != null && audioItem.Loop && clipLength > 0f)
			{
				return t % clipLength;
			}
			return Mathf.Min(t, clipLength);
		}
	}

	/// <summary>True from Play, through the delay, until the clip ends or Stop takes effect.</summary>
	public bool IsPlaying()
	{
		if (mStopped || Now >= mStopAt)
		{
			return false;
		}
		if (audioItem != null && audioItem.Loop)
		{
			return true;
		}
		return Now < mBegin + clipLength - mStartOffset;
	}

	public void Stop()
	{
		Stop(0f);
	}

	/// <summary>Stops at once, or after fadeOutLength seconds.</summary>
	public void Stop(float fadeOutLength)
	{
		if (fadeOutLength > 0f)
		{
			mStopAt = Mathf.Min(mStopAt, Now + fadeOutLength);
			return;
		}
		End();
	}

	void Update()
	{
		if (!IsPlaying())
		{
			End();
		}
	}

	void End()
	{
		mStopped = true;
		s_playing.Remove(this);
		if (this != null)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		mStopped = true;
		s_playing.Remove(this);
	}
}
