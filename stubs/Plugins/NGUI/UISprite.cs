// Stand-in for NGUI's UISprite and UI2DSprite: a quad showing an atlas sprite by name, or a Sprite.
using UnityEngine;

/// <summary>
/// Draws one quad with full-texture coordinates once a sprite is set, and looks up no atlas, unlike
/// NGUI's UISprite.
/// </summary>
public class UISprite : UIWidget
{
	[SerializeField] protected string mSpriteName = string.Empty;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				MarkAsChanged();
			}
		}
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (!string.IsNullOrEmpty(mSpriteName))
		{
			FillQuad(verts, uvs, cols);
		}
	}
}

public class UI2DSprite : UIWidget
{
	[SerializeField] protected Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set
		{
			if (mSprite != value)
			{
				mSprite = value;
				MarkAsChanged();
			}
		}
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (mSprite != null)
		{
			FillQuad(verts, uvs, cols);
		}
	}
}
