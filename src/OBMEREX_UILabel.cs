/*
 * Extends UILabel with an eight-direction outline and an optional drop shadow, both drawn by
 * copying the text's vertices. OnFill uses the base fill when the effect is None; otherwise
 * OnFillCustom prints the text once. ApplyShadowEx then repeatedly duplicates a vertex range,
 * moving and recolouring the older copy, so earlier copies are drawn behind later ones.
 */
using UnityEngine;


[AddComponentMenu( "OBMEREX/UI/OBMEREX Label" )]
public class OBMEREX_UILabel : UILabel {

	public enum CustomEffect
	{
		None = 0,
		Outline8,		// 周囲８方向に輪郭。
		OutlineShadow,	// 輪郭＋影
	}

	[SerializeField] [HideInInspector]
	CustomEffect mCustomEffect = CustomEffect.None;

	[HideInInspector] [SerializeField]
	Color mCustomEffectOutlineColor = Color.black;

	[SerializeField] [HideInInspector]
	Color mCustomEffectOutlineShadowColor = Color.black;

	[HideInInspector] [SerializeField]
	Vector2 mCustomEffectOutlineDistance = Vector2.one;

	[SerializeField] [HideInInspector]
	Vector2 mCustomEffectOutlineShadowDistance = Vector2.one;


	/// <summary>
	/// Fill the geometry's buffers.
	/// </summary>

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if( mCustomEffect == CustomEffect.None )
		{
			base.OnFill( verts , uvs , cols );
		}
		else
		{
			OnFillCustom( verts , uvs , cols );
		}
	}



	void OnFillCustom (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{

		UIFont ft = bitmapFont;

		// Start the vertex count
		int offsetVertCount = verts.size;

		// Update the text's color
		Color col = color;
		col.a = finalAlpha;

		if (ft != null && ft.premultipliedAlpha) col = NGUITools.ApplyPMA(col);

		// Cache the processed text (prior to line wrapping and such)
		string txt = processedText;

		float pixelSize = ( ft != null ) ? ft.pixelSize : 1f;

		
		
		// Start the vertex count
		int final_verts_count = verts.size;
		
		// 最終テーマとする
		UpdateNGUIText( defaultFontSize , mWidth , mHeight );
		
		// 最終テーマ情報を設定
		NGUIText.tint = col;
		
		// Print the text into the buffers
		NGUIText.Print( txt, verts, uvs, cols );


		// 縁取り用の offset を求める
		Vector2 offset = ApplyOffset( verts, final_verts_count );


		// 最終テーマのドロー開始位置のインデックス、ドロー終了位置のインデックス
		int i = offsetVertCount;
		// i..n spans only the vertices just printed, from the count taken before printing, so
		// geometry already in the buffers is never copied.
		int n = verts.size;
		
		
		float unit_scale = pixelSize;
		

		// The shadow pass runs first, so its shifted vertices sit lowest in the buffer and are
		// drawn under the outline. Its y distance is negated before it is applied.
		if( mCustomEffect == CustomEffect.OutlineShadow )
		{
			offset.x = unit_scale * mCustomEffectOutlineShadowDistance.x;
			offset.y = unit_scale * mCustomEffectOutlineShadowDistance.y;

			ApplyShadowEx( verts, uvs, cols, i, n, offset.x, -offset.y, mCustomEffectOutlineShadowColor );
			
			i = n;
			n = verts.size;
		}

		// Distances are scaled by the font's pixel size, which is 1 without a bitmap font; for
		// example, distance (1,1) at pixel size 2 shifts by 2 units.
		offset.x = unit_scale * mCustomEffectOutlineDistance.x;
		offset.y = unit_scale * mCustomEffectOutlineDistance.y;


		// 縁取り効果開始
		ApplyShadowEx( verts, uvs, cols, i, n, -offset.x, 0f , mCustomEffectOutlineColor );
		// After each pass the new range is the copy just appended, still in its original position
		// and colour, and the next pass shifts that copy in turn.
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n,  offset.x, 0f , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n, 0f,  offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n, 0, -offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n,  offset.x,-offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n, -offset.x,offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		ApplyShadowEx( verts, uvs, cols, i, n, offset.x,offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
		// After the eighth direction, the last appended range is the unshifted text in its own
		// colour, drawn above every outline copy.
		ApplyShadowEx( verts, uvs, cols, i, n, -offset.x,-offset.y , mCustomEffectOutlineColor );
		i = n;
		n = verts.size;
		
	}


	
	void ApplyShadowEx( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols,
	                    int start, int end, float x, float y , Color c )
	{
		// Example: effect alpha 0.5 with final alpha 0.8 gives 0.4.
		c.a *= finalAlpha;
		Color32 col = ( bitmapFont != null && bitmapFont.premultipliedAlpha ) ? NGUITools.ApplyPMA(c) : c;
		
		for (int i = start; i < end; ++i)
		{
			// The unchanged vertex is appended and only the original slot is moved and recoloured,
			// so each call grows the buffers by end - start entries.
			verts.Add( verts.buffer[i] );
			uvs.Add( uvs.buffer[i] );
			cols.Add( cols.buffer[i] );
			
			Vector3 v = verts.buffer[i];
			v.x += x;
			v.y += y;
			verts.buffer[i] = v;
			cols.buffer[i] = col;
		}
	}
}
