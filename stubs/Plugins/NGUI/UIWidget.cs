// Stand-in for NGUI's UIWidget: colour, alpha, size, and geometry rebuilt through OnFill at the end of a frame in which the widget changed.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The vertices, texture coordinates and colours a widget's last OnFill wrote.</summary>
public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();

	public void Clear()
	{
		verts.Clear();
		uvs.Clear();
		cols.Clear();
	}
}

public class UIWidget : MonoBehaviour
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	/// <summary>True when the geometry must be rebuilt at the end of the frame.</summary>
	public bool mChanged = true;
	public UIGeometry geometry = new UIGeometry();

	static readonly List<UIWidget> s_live = new List<UIWidget>();

	static UIWidget()
	{
		Engine.FrameEnded += RebuildChanged;
		Engine.Resetting += () => s_live.Clear();
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				bool alphaChanged = mColor.a != value.a;
				mColor = value;
				if (alphaChanged)
				{
					MarkAsChangedWithChildren();
				}
				else
				{
					MarkAsChanged();
				}
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	/// <summary>The widget's alpha times the alpha of the widgets above it.</summary>
	public float finalAlpha
	{
		get
		{
			for (Transform p = transform.parent; p != null; p = p.parent)
			{
				UIWidget w = p.GetComponent<UIWidget>();
				if (w != null)
				{
					return mColor.a * w.finalAlpha;
				}
			}
			return mColor.a;
		}
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			if (mWidth != value)
			{
				mWidth = value;
				MarkAsChanged();
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (mHeight != value)
			{
				mHeight = value;
				MarkAsChanged();
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			mDepth = value;
			MarkAsChanged();
		}
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	void MarkAsChangedWithChildren()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			w.MarkAsChanged();
		}
	}

	/// <summary>Sizes the widget to its content; a plain widget keeps its size.</summary>
	public virtual void MakePixelPerfect()
	{
		MarkAsChanged();
	}

	/// <summary>Writes the widget's vertices; a plain widget has none.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}

	void OnEnable()
	{
		if (!s_live.Contains(this))
		{
			s_live.Add(this);
		}
		mChanged = true;
	}

	void OnDisable()
	{
		s_live.Remove(this);
	}

	void OnDestroy()
	{
		s_live.Remove(this);
	}

	/// <summary>Rebuilds the geometry of every enabled, active widget that changed this frame.</summary>
	static void RebuildChanged()
	{
		foreach (UIWidget w in s_live.ToArray())
		{
			if (w == null || !w.enabled || !w.gameObject.activeInHierarchy || !w.mChanged)
			{
				continue;
			}
			w.mChanged = false;
			w.geometry.Clear();
			w.OnFill(w.geometry.verts, w.geometry.uvs, w.geometry.cols);
		}
	}

	/// <summary>Adds a quad of the widget's size, centred on its position, in the widget's colour.</summary>
	protected void FillQuad(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		float x0 = -mWidth * 0.5f, y0 = -mHeight * 0.5f, x1 = mWidth * 0.5f, y1 = mHeight * 0.5f;
		Color c = mColor;
		c.a = finalAlpha;
		Color32 c32 = c;
		verts.Add(new Vector3(x0, y0, 0f));
		verts.Add(new Vector3(x0, y1, 0f));
		verts.Add(new Vector3(x1, y1, 0f));
		verts.Add(new Vector3(x1, y0, 0f));
		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(0f, 1f));
		uvs.Add(new Vector2(1f, 1f));
		uvs.Add(new Vector2(1f, 0f));
		for (int i = 0; i < 4; i++)
		{
			cols.Add(c32);
		}
	}
}
