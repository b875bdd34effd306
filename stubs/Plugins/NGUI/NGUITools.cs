// Stand-in for NGUI's NGUITools (the members the game calls).
using UnityEngine;

public static class NGUITools
{
	/// <summary>Premultiplies the colour by its alpha.</summary>
	public static Color ApplyPMA(Color c)
	{
		if (c.a != 1f)
		{
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
		}
		return c;
	}
}
