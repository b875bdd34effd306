/*
 * Holds one OBMEREX_AdBanner and forwards Show, Hide and Refresh to it, looking for a banner in
 * the scene through GetBanner when none is held. A banner can be stored in three ways:
 * CreateBanner instantiates the prefab, a banner's own Start calls Notify, or GetBanner finds one
 * with FindObjectOfType. Only CreateBanner and Notify subscribe to the banner's click and load
 * events, which the manager raises again with itself as the sender. A banner stored only through
 * GetBanner is not subscribed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 広告マネージャー
/// </summary>
[AddComponentMenu("OBMEREX/System/Ad/AdBannerManager")]
public class OBMEREX_AdBannerManager : OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>
{
    [SerializeField]
    private OBMEREX_AdBanner m_bannerPrefab;
	private OBMEREX_AdBanner m_banner;

	public event OBMEREX_AdBanner.OnBannerClicked onBannerClicked;
	public event OBMEREX_AdBanner.OnBaneerLoaded onBannerLoaded;

	protected override void Initialize()
	{
		base.Initialize();
	}
  
	/// <summary>
	/// バナー作成確認
	/// </summary>
	public bool IsCreateBanner()
	{
	    // This is true once any path has stored a banner, including the scene search in GetBanner.
	    return m_banner != null;
	}
	
	/// <summary>
	/// プレハブの状態で配置されてしまっているので、インスタンスを作製しなおす必要があります
	/// </summary>
	public bool CreateBanner()
	{
		// A banner that is already held or found in the scene ends the call here, without
		// instantiating and without subscribing.
		OBMEREX_AdBanner banner = GetBanner();
		if( banner != null )
		{
			return true;
		}

        var obj = Instantiate(m_bannerPrefab.gameObject) as GameObject;
        DontDestroyOnLoad(obj);
        obj.transform.SetPosition(0, 0, 0);
        // When the new banner's Start later calls Notify, m_banner is already set, so Notify
        // returns early and the handlers are not added twice.
        m_banner = obj.GetComponent<OBMEREX_AdBanner>();

        if (m_banner != null)
        {
	        // The relays forward each banner event to whoever listens to the manager at that time.
	        m_banner.onBannerClicked += _OnBannerClicked;
	        m_banner.onBannerLoaded += _OnBannerLoaded;
        }

		return true;
	}

	/// <summary>
	/// 広告バナーの破棄
	/// </summary>
	public void DestroyBanner()
	{
		if( m_banner != null )
		{
			m_banner.gameObject.SetActive( false );
			// Deactivating first hides the banner at once, because Destroy only takes effect at
			// the end of the frame.
			Destroy( m_banner.gameObject );
			m_banner = null;
		}
	}
	
	/// <summary>
	/// バナー通知用
	/// </summary>
	public void Notify( OBMEREX_AdBanner _banner )
	{
		// The first banner stored is kept, and any banner that reports later is ignored.
		if( m_banner != null )
		{
			return;
		}
		m_banner = _banner;
		m_banner.onBannerClicked += _OnBannerClicked;
		m_banner.onBannerLoaded += _OnBannerLoaded;
	}
	
	public OBMEREX_AdBanner GetBanner()
	{
		if( m_banner == null )
		{
			m_banner = FindObjectOfType(typeof(OBMEREX_AdBanner)) as OBMEREX_AdBanner;
		}
		return m_banner;
	}

	/// <summary>
	/// バナー破棄
	/// </summary>
	public void Destory()
	{
		OBMEREX_AdBanner banner = GetBanner();
		if( banner == null )
		{
			return;
		}
		Destroy( m_banner.gameObject );
		m_banner = null;
	}

	/// <summary>
	/// バナー表示
	/// </summary>
	public void Show()
	{
		OBMEREX_AdBanner banner = GetBanner();
		if( banner == null )
		{
			return;
		}
		banner.Show();
	}
	
	/// <summary>
	/// バナー非表示
	/// </summary>
	public void Hide()
	{
		OBMEREX_AdBanner banner = GetBanner();
		if( banner == null )
		{
			return;
		}
		banner.Hide();
	}

	/// <summary>
	/// バナ更新
	/// </summary>
	public void Refresh()
	{
		OBMEREX_AdBanner banner = GetBanner();
		if( banner == null )
		{
			return;
		}
		banner.Refresh();
	}

	/// <summary>
	/// 広告クリックイベント
	/// </summary>
	private void _OnBannerClicked( object _sender , OBMEREX_AdBannerEventArgs e )
	{
	    // The original event args still carry the banner, while the sender becomes the manager.
	    if(onBannerClicked != null)
	    {
	        onBannerClicked(this,e);
	    }	
	}
	
	/// <summary>
	/// 広告ロードイベント
	/// </summary>
	private void _OnBannerLoaded( object _sender , OBMEREX_AdBannerEventArgs e )
	{	
	    if(onBannerLoaded != null)
	    {
	        onBannerLoaded(this,e);
	    }
	}

	/// <summary>
	/// デバッグ用のバナー操作ボタン.
	/// </summary>
	protected override void OnDebugGUI()
	{
		int height = 64;
		
		GUILayout.Box( string.Empty , GUILayout.Height(height) );
		if( GUILayout.Button( "show" , GUILayout.Height(height) ) )
		{
			Instance.Show();
		}
		if( GUILayout.Button( "hide" , GUILayout.Height(height) ) )
		{
			Instance.Hide();
		}
		if( GUILayout.Button( "refresh" , GUILayout.Height(height) ) )
		{
			Instance.Refresh();
		}
	}
}
