// Stand-in for NGUI's UITweener: plays from 0 to 1 (or back) over its duration while enabled, then disables itself and reports the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>The tween whose finish is being reported.</summary>
	public static UITweener current;

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mDirection = 1f;

	/// <summary>Factor change per second, signed by the play direction.</summary>
	public float amountPerDelta
	{
		get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; }
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set
		{
			mFactor = Mathf.Clamp01(value);
			Sample(mFactor, false);
		}
	}

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime)
		{
			return;
		}
		mFactor += amountPerDelta * Time.deltaTime;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}
		bool done = style == Style.Once && (mDirection > 0f ? mFactor >= 1f - 1e-4f : mFactor <= 1e-4f);
		if (!done)
		{
			Sample(mFactor, false);
			return;
		}
		mFactor = mDirection > 0f ? 1f : 0f;
		Sample(mFactor, true);
		GameObject receiver = eventReceiver;
		string message = callWhenFinished;
		enabled = false;
		UITweener previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
			if (receiver != null && !string.IsNullOrEmpty(message))
			{
				receiver.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		finally
		{
			current = previous;
		}
	}

	/// <summary>Applies the value at the given factor.</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Goes back to the start of the current direction and applies it; the delay counts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Adds the tween to go (or reuses it) and starts it forward from 0 with no finish reports.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.duration = duration;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	/// <summary>For Begin: a zero duration applies the end value at once and stops.</summary>
	protected static T Finish<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
