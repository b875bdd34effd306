// Stand-in for NGUI's UIScrollBar: its alpha is its own widget's, and setting it fades all its widgets.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] protected float mAlpha = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.alpha : mAlpha;
		}
		set
		{
			mAlpha = value;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				w.alpha = value;
			}
		}
	}
}
