using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// iAdクロスプロモーション.
/// </summary>
[AddComponentMenu("OBMEREX/System/Ad/AdListener")]
public class OBMEREX_AdListener : MonoBehaviour
{
	/// <summary>
	/// Parameterless callbacks that OBMEREX_AdBanner subscribes to when its type is iAd.
	/// </summary>
	public delegate void OnBannerClicked();
	public OnBannerClicked onBannerClicked;
	
	public delegate void OnBaneerLoaded();
	public OnBaneerLoaded onBannerLoaded;
	
	/// <summary>
	/// Called by OBMEREX_AdBanner's Show and Hide.
	/// </summary>
	public void SetVisible( bool _visible )
	{

	}

}
