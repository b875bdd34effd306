using UnityEngine;


/// <summary>
/// Transformの拡張メソッド.
/// </summary>
public static class OBMEREX_TransformExtension
{

	/// <summary>
	/// Sets the local scale's x, keeping y and z.
	/// </summary>
	public static void SetLocalScaleX( this Transform transform, float x )
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}

	/// <summary>
	/// Sets the local scale.
	/// </summary>
	public static void SetLocalScale( this Transform transform, float x, float y, float z )
	{
		transform.localScale = new Vector3( x, y, z );
	}

	/// <summary>
	/// Sets the local position.
	/// </summary>
	public static void SetLocalPosition( this Transform transform, float x, float y, float z )
	{
		transform.localPosition = new Vector3( x, y, z );
	}

	/// <summary>
	/// Sets the world position.
	/// </summary>
	public static void SetPosition( this Transform transform, float x, float y, float z )
	{
		transform.position = new Vector3( x, y, z );
	}

}
