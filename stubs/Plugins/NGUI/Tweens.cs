// Stand-in for NGUI's TweenAlpha, TweenColor, TweenScale and TweenPosition.
using UnityEngine;

/// <summary>Tweens the alpha of the object's UIScrollBar or UIWidget (none: of the widgets below it).</summary>
public class TweenAlpha : UITweener
{
	/// <summary>
	/// Each tween lerps its from and to values by the factor UITweener passes to OnUpdate, and
	/// writes the result through its value property.
	/// </summary>
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIScrollBar bar = GetComponent<UIScrollBar>();
			if (bar != null)
			{
				return bar.alpha;
			}
			UIWidget w = GetComponent<UIWidget>() ?? GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : 1f;
		}
		set
		{
			UIScrollBar bar = GetComponent<UIScrollBar>();
			if (bar != null)
			{
				bar.alpha = value;
				return;
			}
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.alpha = value;
				return;
			}
			foreach (UIWidget c in GetComponentsInChildren<UIWidget>(true))
			{
				c.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp);
	}
}

/// <summary>Tweens the colour of the object's UIWidget.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : Color.white;
		}
		// In this stub only a UIWidget takes the colour, whereas NGUI's TweenColor also tints a
		// Light, a renderer's material or a SpriteRenderer.
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the transform's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the transform's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp);
	}
}
