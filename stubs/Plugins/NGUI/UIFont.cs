// Stand-in for NGUI's UIFont: a font reference carrying the sizes the label code reads (no glyph atlas).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] protected int mDefaultSize = 16;
	[SerializeField] protected float mPixelSize = 1f;
	[SerializeField] protected bool mPremultipliedAlpha;

	public int defaultSize
	{
		get { return mDefaultSize; }
		set { mDefaultSize = value; }
	}

	public float pixelSize
	{
		get { return mPixelSize; }
		set { mPixelSize = value; }
	}

	public bool premultipliedAlpha
	{
		get { return mPremultipliedAlpha; }
		set { mPremultipliedAlpha = value; }
	}
}
