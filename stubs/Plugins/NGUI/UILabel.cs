// Stand-in for NGUI's UILabel: text printed through NGUIText into the widget's geometry.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = string.Empty;
	[SerializeField] protected UIFont mFont;
	[SerializeField] protected int mFontSize = 16;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (mText != value)
			{
				mText = value;
				MarkAsChanged();
			}
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			mFont = value;
			MarkAsChanged();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = value;
			MarkAsChanged();
		}
	}

	/// <summary>The font's own size for a bitmap font, else the label's.</summary>
	public int defaultFontSize
	{
		get { return mFont != null ? mFont.defaultSize : mFontSize; }
	}

	/// <summary>The text as it will be printed (no wrapping here).</summary>
	public string processedText
	{
		get { return mText; }
	}

	/// <summary>Sets NGUIText up for this label's font at the given size and area.</summary>
	public void UpdateNGUIText(int size, int lineWidth, int lineHeight)
	{
		NGUIText.bitmapFont = mFont;
		NGUIText.fontSize = size;
		NGUIText.fontStyle = FontStyle.Normal;
		NGUIText.rectWidth = lineWidth;
		NGUIText.rectHeight = lineHeight;
		NGUIText.Update();
	}

	/// <summary>Moves the vertices from start on so the text's box is centred on the label; returns the move.</summary>
	public Vector2 ApplyOffset(BetterList<Vector3> verts, int start)
	{
		Vector2 o = new Vector2(-mWidth * 0.5f, mHeight * 0.5f);
		for (int i = start; i < verts.size; i++)
		{
			Vector3 v = verts.buffer[i];
			v.x += o.x;
			v.y += o.y;
			verts.buffer[i] = v;
		}
		return o;
	}

	/// <summary>Sizes the label to its printed text.</summary>
	public override void MakePixelPerfect()
	{
		UpdateNGUIText(defaultFontSize, 1000000, 1000000);
		Vector2 size = NGUIText.CalculatePrintedSize(processedText);
		mWidth = Mathf.Max(2, Mathf.CeilToInt(size.x));
		mHeight = Mathf.Max(2, Mathf.CeilToInt(size.y));
		MarkAsChanged();
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		int start = verts.size;
		Color col = color;
		col.a = finalAlpha;
		if (mFont != null && mFont.premultipliedAlpha)
		{
			col = NGUITools.ApplyPMA(col);
		}
		UpdateNGUIText(defaultFontSize, mWidth, mHeight);
		NGUIText.tint = col;
		NGUIText.Print(processedText, verts, uvs, cols);
		ApplyOffset(verts, start);
	}
}
