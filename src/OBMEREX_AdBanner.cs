using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 広告イベント引数
/// </summary>
public class OBMEREX_AdBannerEventArgs : System.EventArgs
{
	public OBMEREX_AdBanner banner;
}

/// <summary>
/// バナー定義用
/// </summary>
[AddComponentMenu("OBMEREX/System/Ad/AdBanner")]
public class OBMEREX_AdBanner : MonoBehaviour
{
	[SerializeField][HideInInspector]
	private AdBannerType m_banner;	//!< バナーの種類

	public delegate void OnBannerClicked( object _sender , OBMEREX_AdBannerEventArgs e);
	public event OnBannerClicked onBannerClicked;

	public delegate void OnBaneerLoaded( object _sender , OBMEREX_AdBannerEventArgs e);
	public event OnBaneerLoaded onBannerLoaded;
	
	private OBMEREX_AdListener m_iAd;
	private AdMobManager m_adMobManaber;

	/// <summary>
	/// 広告の種類
	/// </summary>
	public enum AdBannerType
	{
		None,
		iAd,		//!< クロスプロモーション
		AdMob
	}
	
	/// <summary>
	/// プロパティ
	/// </summary>
	public AdBannerType Type
	{
		get{ return m_banner; }
		set{ m_banner = value; }
	}
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start () {
		// The banner type must be set before Start runs, because the listener is subscribed only
		// here.
		switch( m_banner )
		{
			case AdBannerType.iAd:
				// An iAd banner needs a OBMEREX_AdListener on the same object, or the next line
				// throws.
				m_iAd = GetComponent<OBMEREX_AdListener>();
				m_iAd.onBannerClicked += _OnBannerClicked;
				m_iAd.onBannerLoaded += _OnBannerLoaded;
				break;
			case AdBannerType.AdMob:
				break;
		}
		// Registers with the manager; the manager keeps only the first banner it is notified of.
		if( OBMEREX_AdBannerManager.Instance != null )
		{
			OBMEREX_AdBannerManager.Instance.Notify( this );
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch( m_banner )
		{
		case AdBannerType.iAd:
			break;
			case AdBannerType.AdMob:
			break;
		}
	}

	/// <summary>
	/// 広告表示
	/// </summary>
	public void Show()
	{
		switch( m_banner )
		{
			case AdBannerType.iAd:
				// Uses the listener fetched in Start, so calling this before Start throws.
				m_iAd.SetVisible( true );
				break;
			case AdBannerType.AdMob:
				// AdMob goes through the shared manager instance, not a per-banner object.
				AdMobManager.instance.show();
				break;
		}
	}

	/// <summary>
	/// 広告非表示
	/// </summary>
	public void Hide()
	{
		switch( m_banner )
		{
			case AdBannerType.iAd:
				m_iAd.SetVisible( false );
				break;
			case AdBannerType.AdMob:
				AdMobManager.instance.hide();
				break;
		}
	}

	/// <summary>
	/// 広告更新
	/// </summary>
	public void Refresh()
	{
		switch( m_banner )
		{
			case AdBannerType.iAd:
				// An iAd banner has nothing to refresh.
				break;
			case AdBannerType.AdMob:
				AdMobManager.instance.refresh();
				break;
		}
	}

	/// <summary>
	/// 広告クリックイベント
	/// </summary>
	private void _OnBannerClicked()
	{
		var args = new OBMEREX_AdBannerEventArgs();
		args.banner = this;
	    // The event args always carry this banner as the source.
	    if(onBannerClicked != null)
	    {
	        onBannerClicked(this,args);
	    }	
	}
	
	/// <summary>
	/// 広告ロードイベント
	/// </summary>
	private void _OnBannerLoaded()
	{	
		var args = new OBMEREX_AdBannerEventArgs();
		args.banner = this;
	    if(onBannerLoaded != null)
	    {
	        onBannerLoaded(this,args);
	    }
	}
}
