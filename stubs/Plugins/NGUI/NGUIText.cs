// Stand-in for NGUI's NGUIText: the shared text settings and Print, which writes four vertices for each visible character.
using UnityEngine;

public static class NGUIText
{
	public static UIFont bitmapFont;
	public static int fontSize = 16;
	public static FontStyle fontStyle = FontStyle.Normal;
	public static Color tint = Color.white;
	public static int rectWidth = 1000000;
	public static int rectHeight = 1000000;
	public static float spacingX;
	public static float spacingY;

	/// <summary>Width of one glyph cell and of one line, worked out by Update.</summary>
	public static float glyphWidth = 8f;
	public static float lineHeight = 16f;

	/// <summary>Works out the glyph and line size from the font size and the font's pixel size.</summary>
	public static void Update()
	{
		float px = bitmapFont != null ? bitmapFont.pixelSize : 1f;
		glyphWidth = (fontSize * 0.5f + spacingX) * px;
		lineHeight = (fontSize + spacingY) * px;
	}

	/// <summary>Asks the font for the glyphs of the text; glyph cells here are fixed, so nothing needs loading.</summary>
	public static void Prepare(string text)
	{
	}

	/// <summary>Prints the text from (0,0) rightwards and downwards: one quad per non-whitespace character.</summary>
	public static void Print(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		Color32 c = tint;
		float x = 0f, y = 0f;
		float w = glyphWidth, h = lineHeight;
		foreach (char ch in text)
		{
			if (ch == '\n')
			{
				x = 0f;
				y -= h;
				continue;
			}
			if (!char.IsWhiteSpace(ch))
			{
				verts.Add(new Vector3(x, y - h, 0f));
				verts.Add(new Vector3(x, y, 0f));
				verts.Add(new Vector3(x + w, y, 0f));
				verts.Add(new Vector3(x + w, y - h, 0f));
				uvs.Add(new Vector2(0f, 0f));
				uvs.Add(new Vector2(0f, 1f));
				uvs.Add(new Vector2(1f, 1f));
				uvs.Add(new Vector2(1f, 0f));
				for (int i = 0; i < 4; i++)
				{
					cols.Add(c);
				}
			}
			x += w;
		}
	}

	/// <summary>Size of the printed text: the longest line's width and the lines' height.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		int longest = 0;
		string[] lines = text.Split('\n');
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * glyphWidth, lines.Length * lineHeight);
	}
}
