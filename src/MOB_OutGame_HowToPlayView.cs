/*
 * Drives the how-to-play screen's widget animations and page content. Initialize collapses or
 * hides each widget so that OpeningAnimation can tween it in. The locator runs a chained pair of
 * tweens through NGUI's eventReceiver and callWhenFinished: opening goes scale then alpha and ends
 * by invoking EndOpenAnimation, while closing goes alpha then scale and ends in EndCloseAnimation.
 * Its scrolling text is filled from balloon messages at Start. A page change runs PageAnimation_S,
 * which tweens out and calls back into PageAnimation_C; that method rebuilds the content through
 * SetView from the controller's current page and then tweens it back in.
 */
using UnityEngine;

public class MOB_OutGame_HowToPlayView : MOB_OutGameBaseView
{
	//==============================
	// インスペクタで指定.
	//==============================
	[SerializeField]
	private MOB_OutGame_HowToPlayController	m_Controller		=	null;

	/// <summary>
	/// Parent for the guide objects that CreateGuide spawns; SetPageGuide scans its TweenColor
	/// children.
	/// </summary>
	[SerializeField]
	private Transform						m_PageGuide			=	null;
	/// <summary>
	/// Instantiated once per page by CreateGuide.
	/// </summary>
	[SerializeField]
	private GameObject						m_GuidePrefab		=	null;

	/// <summary>
	/// Provides the UILabel for the scrolling text plus the TweenScale and TweenAlpha that form the
	/// locator's chained animation, all found with GetComponentInChildren.
	/// </summary>
	[SerializeField]
	private GameObject						m_Locator			=	null;

	[SerializeField]
	private GameObject						m_ButtonBack		=	null;

	/// <summary>
	/// Page title: SetHowToPage writes its UILabel, and its TweenAlpha fades it in and out.
	/// </summary>
	[SerializeField]
	private GameObject						m_Contents01_H		=	null;
	/// <summary>
	/// Picture area: SetHowToSprite fills its UI2DSprite, and its TweenScale drives the page-change
	/// timing.
	/// </summary>
	[SerializeField]
	private GameObject						m_HowTo_P			=	null;
	/// <summary>
	/// Text area: SetHowToText fills its MOB_LabelLocalizer, and its TweenAlpha fades it with the
	/// picture.
	/// </summary>
	[SerializeField]
	private GameObject						m_HowTo_L			=	null;

	/// <summary>
	/// Arrow buttons only scale in and out here; no handlers for them appear in this class.
	/// </summary>
	[SerializeField]
	private GameObject						m_ButtonArrow_L		=	null;
	[SerializeField]
	private GameObject						m_ButtonArrow_R		=	null;

	//--------------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------------
	protected override void Initialize( )
	{
		//オープニングアニメーション用の初期化.
		m_ButtonBack.transform.SetLocalScaleX( 0.0f );
		// An X scale of 0 matches the from value that SetTweenScaleAnime uses when tweening in, so
		// these widgets do not show before the opening tween starts.
		m_ButtonArrow_L.transform.SetLocalScaleX( 0.0f );
		m_ButtonArrow_R.transform.SetLocalScaleX( 0.0f );
		m_HowTo_P.transform.SetLocalScaleX( 0.0f );
		// Alpha 0 matches the from value of SetTweenAlphaAnime when fading in.
		m_HowTo_L.GetComponent<UIWidget>().alpha	=	0.0f;
		m_Contents01_H.GetComponent<UIWidget>().alpha	=	0.0f;
	}

    //--------------------------------------------------------------------------
    // 開始.
    //--------------------------------------------------------------------------
    private void Start( )
    {
		//ロケータのテキストを設定する.
		SetLocatorText( );
    }

	//--------------------------------------------------------------------------
	// ロケータにテキストを設定.
	//--------------------------------------------------------------------------
	private void SetLocatorText( )
	{
        // List.Find yields null when no balloon row has this scene name, so every scene that shows
        // this view needs a row in the balloon sheet.
        MOB_List_Balloon	eBalloonParam		=	MOB_ParamManager.Instance.GetBalloon( Application.loadedLevelName );
		OBMEREX_ScrollLabel	eScrollLabel	=	new OBMEREX_ScrollLabel(	m_Locator.GetComponentInChildren<UILabel>( ),
																eBalloonParam.limit,
																0.0f				);
		for( int i = 0; i < eBalloonParam.key_count; ++i )
		{
			// The key is the row key plus a three-digit index: a row with key "Help_" and
			// key_count 3 queries Help_000, Help_001 and Help_002.
			string eKey		=	eBalloonParam.key + i.ToString( "000" );
			string eMessage	=	MOB_ParamMessageManager.Instance.GetMessage(	MOB_ParamMessageManager.SHEET.BALLOON,
																					eKey				);
			// GetMessage returns string.Empty for a key it cannot find, so gaps in the numbered
			// sequence are skipped instead of scrolling a blank entry.
			if( !string.IsNullOrEmpty( eMessage ) )
			{
				//空文字でない場合はメッセージを加える.
				eScrollLabel.AddMessage( eMessage );
			}
		}
		// Scrolling starts only after every message has been added.
		eScrollLabel.StartScrollTween( );
	}

	//--------------------------------------------------------------------------
	// ロケータのアニメーションを設定する(スケールアニメーション).
	//--------------------------------------------------------------------------
	private void SetTweenLocatorAnime( TweenScale _tween, bool _in )
	{
		// With no tween the chain stops here, and neither EndOpenAnimation nor EndCloseAnimation
		// is ever invoked.
		if( _tween == null )
		{
			return;
		}

		_tween.enabled	=	true;
		_tween.eventReceiver	=	this.gameObject;
		// On the way in, the scale step comes first and hands over to the alpha fade-in. On the
		// way out it is the last step, so it finishes closing.
		_tween.callWhenFinished	=	( _in == true ) ? "SetNextTweenAlphaLocatorAnime" : "EndCloseAnimation";
		// Only X changes, between 0 and 1, so the locator opens and closes horizontally.
		_tween.from	=	( _in == true ) ? new Vector3( 0.0f, 1.0f, 1.0f ) : new Vector3( 1.0f, 1.0f, 1.0f );
		_tween.to	=	( _in == true ) ? new Vector3( 1.0f, 1.0f, 1.0f ) : new Vector3( 0.0f, 1.0f, 1.0f );
		// ResetToBeginning must follow the from/to assignments so that the tween restarts from the
		// new start value.
		_tween.ResetToBeginning( );
	}

	//--------------------------------------------------------------------------
	// ロケータのアニメーションを設定する(アルファアニメーション).
	//--------------------------------------------------------------------------
	private void SetTweenLocatorAnime( TweenAlpha _tween, bool _in )
	{
		if( _tween == null )
		{
			return;
		}

		_tween.enabled	=	true;
		_tween.eventReceiver	=	this.gameObject;
		// On the way in, the fade is the final step and ends opening. On the way out it is the
		// first step and hands over to the scale collapse.
		_tween.callWhenFinished	=	( _in == true ) ? "EndOpenAnimation" : "SetNextTweenScaleLocatorAnime";
		_tween.from	=	( _in == true ) ? 0 : 1;
		_tween.to	=	( _in == true ) ? 1 : 0;
		_tween.ResetToBeginning( );
	}

	//--------------------------------------------------------------------------
	// 次のアニメーション(ロケータのスケールアニメーション)を設定する.
	//--------------------------------------------------------------------------
	private void SetNextTweenScaleLocatorAnime( )
	{
		// Reached only through the callWhenFinished string set in
		// SetTweenLocatorAnime(TweenAlpha), so renaming this method silently breaks the closing
		// chain.
		SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenScale>( ), false );
	}

	//--------------------------------------------------------------------------
	// 次のアニメーション(ロケータのアルファアニメーション)を設定する.
	//--------------------------------------------------------------------------
	private void SetNextTweenAlphaLocatorAnime( )
	{
		// Reached only by name as the callback of the locator's opening scale tween.
		SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenAlpha>( ), true );
	}

	//--------------------------------------------------------------------------
	// スケールアニメーション.
	//--------------------------------------------------------------------------
	private void SetTweenScaleAnime( TweenScale _tween, bool _in )
	{
		if( _tween == null )
		{
			return;
		}
		
		_tween.enabled	=	true;
		// Clearing the receiver and callback stops a stale callback from firing. In particular, it
		// removes the PageAnimation_C callback that PageAnimation_S put on the picture tween,
		// which would otherwise run again after the fade-in.
		_tween.eventReceiver	=	null;
		_tween.callWhenFinished	=	string.Empty;
		_tween.from	=	( _in == true ) ? new Vector3( 0.0f, 1.0f, 1.0f ) : new Vector3( 1.0f, 1.0f, 1.0f );
		_tween.to	=	( _in == true ) ? new Vector3( 1.0f, 1.0f, 1.0f ) : new Vector3( 0.0f, 1.0f, 1.0f );
		_tween.ResetToBeginning( );
	}

	//--------------------------------------------------------------------------
	// スケールアニメーション(アルファ).
	//--------------------------------------------------------------------------
	private void SetTweenAlphaAnime( TweenAlpha _tween, bool _in )
	{
		if( _tween == null )
		{
			return;
		}
		
		_tween.enabled	=	true;
		_tween.eventReceiver	=	null;
		_tween.callWhenFinished	=	string.Empty;
		_tween.from	=	( _in == true ) ? 0 : 1;
		_tween.to	=	( _in == true ) ? 1 : 0;
		_tween.ResetToBeginning( );
	}

	//--------------------------------------------------------------------------
	// スケールアニメーション(カラー).
	//--------------------------------------------------------------------------
	private void SetTweenColorAnime( TweenColor _tween, bool _in, Color _color )
	{
		if( _tween == null )
		{
			return;
		}
		
		_tween.enabled	=	true;
		_tween.eventReceiver	=	null;
		_tween.callWhenFinished	=	string.Empty;
		// Tweening in goes from white to _color, and tweening out goes from _color back to white.
		_tween.from	=	( _in == true ) ? Color.white : _color;
		_tween.to	=	( _in == true ) ? _color : Color.white;
		_tween.ResetToBeginning( );
	}

	//--------------------------------------------------------------------------
	// オープニングアニメーションスタート.
	//--------------------------------------------------------------------------
	public void OpeningAnimation( )
	{
		// Each widget tween is fetched as UITweener and cast back to its concrete type, so a
		// missing component reaches the setter as null and is skipped.
		UITweener	tween;

		//ロケータ.
		tween	=	m_Locator.GetComponentInChildren<TweenScale>( );
		// Only the locator chain reports completion; the remaining widgets tween in parallel with
		// no callback.
		SetTweenLocatorAnime( tween as TweenScale, true );

		//戻るボタン.
		tween	=	m_ButtonBack.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, true );

		//矢印左右ボタン.
		tween	=	m_ButtonArrow_L.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, true );

		tween	=	m_ButtonArrow_R.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, true );

		//用語解説(画像).
		tween	=	m_HowTo_P.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, true );

		//用語解説(ドキュメント).
		tween	=	m_HowTo_L.GetComponent<TweenAlpha>( );
		SetTweenAlphaAnime( tween as TweenAlpha, true );

		//用語解説-ページタイトル.
		tween	=	m_Contents01_H.GetComponent<TweenAlpha>( );
		SetTweenAlphaAnime( tween as TweenAlpha, true );
	}

	//--------------------------------------------------------------------------
	// クロージングアニメーションスタート.
	//--------------------------------------------------------------------------
	public void ClosingAnimation( )
	{
		UITweener	tween;

		//ロケータ.
		tween	=	m_Locator.GetComponentInChildren<TweenAlpha>( );
		// Closing starts with the locator's alpha tween, and its chain ends with
		// EndCloseAnimation.
		SetTweenLocatorAnime( tween as TweenAlpha, false );

		//戻るボタン.
		tween	=	m_ButtonBack.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, false );

		//矢印左右ボタン.
		tween	=	m_ButtonArrow_L.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, false );

		tween	=	m_ButtonArrow_R.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, false );

		//用語解説.
		tween	=	m_HowTo_P.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, false );

		tween	=	m_HowTo_L.GetComponent<TweenAlpha>( );
		SetTweenAlphaAnime( tween as TweenAlpha, false );

		//用語解説-ページタイトル.
		tween	=	m_Contents01_H.GetComponent<TweenAlpha>( );
		SetTweenAlphaAnime( tween as TweenAlpha, false );
	}

	//--------------------------------------------------------------------------
	// ページ表示用アニメーション開始.
	//--------------------------------------------------------------------------
	public void PageAnimation_S( )
	{
		//用語解説.
		UITweener	tween	=	m_HowTo_P.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, false );
		// Set after SetTweenScaleAnime, because that call clears the receiver and callback; in the
		// reverse order PageAnimation_C would never run.
		tween.eventReceiver	=	this.gameObject;
		tween.callWhenFinished	=	"PageAnimation_C";

		tween	=	m_HowTo_L.GetComponent<TweenAlpha>( );
		// The text fades out at the same time with no callback, so only the picture tween controls
		// when the page swaps.
		SetTweenAlphaAnime( tween as TweenAlpha, false );
	}

	//--------------------------------------------------------------------------
	// ページ表示用アニメーションとそのページの生成.
	//--------------------------------------------------------------------------
	void PageAnimation_C( )
	{
		//ページの設定する.
		SetView( );

		// The content is swapped while the picture is collapsed, and then both widgets tween back
		// in without a callback.
		UITweener	tween	=	m_HowTo_P.GetComponent<TweenScale>( );
		SetTweenScaleAnime( tween as TweenScale, true );

		tween	=	m_HowTo_L.GetComponent<TweenAlpha>( );
		SetTweenAlphaAnime( tween as TweenAlpha, true );
	}

	//--------------------------------------------------------------------------
	// 用語解説ページを生成処理.
	//--------------------------------------------------------------------------
	public void CreateGuide( int _page )
	{
		GameObject	eGuide	=	Instantiate( m_GuidePrefab ) as GameObject;
		// Names follow "guide" plus a two-digit page number, so page 3 gives guide03, which is the
		// name SetPageGuide compares against.
		eGuide.name	=	"guide" + _page.ToString( "00" );
		eGuide.transform.parent	=	m_PageGuide;
		// Assigning transform.parent keeps the world transform, so the local scale is reset to 1
		// afterwards.
		eGuide.transform.SetLocalScale( 1.0f, 1.0f, 1.0f );
	}

	//--------------------------------------------------------------------------
	// UI反映.
	//--------------------------------------------------------------------------
	public void SetView( )
	{
		//ページに応じて変化する画像を設定する.
		SetHowToSprite( );
		//用語解説リストのページガイドを設定する.
		SetPageGuide( );
		//説明文を設定する.
		SetHowToText( );
		//ページタイトルを設定する.
		SetHowToPage( );
	}

	//--------------------------------------------------------------------------
	// 用語解説リストのページガイドを設定する.
	//--------------------------------------------------------------------------
	private void SetPageGuide( )
	{
		// Only guide objects that carry a TweenColor take part in highlighting.
		TweenColor[]	tweens	=	m_PageGuide.GetComponentsInChildren<TweenColor>( );
		for( int i = 0; i < tweens.Length; ++i )
		{
			// Matching is by exact object name, so the guide for the controller's current page
			// (for example guide03 for page 3) is the one that gets highlighted.
			if( string.Compare( tweens[ i ].gameObject.name, "guide" + m_Controller.GetPage().ToString( "00" ) ) == 0 )
			{
				SetTweenColorAnime( tweens[ i ], true, new Color( 1.0f, 0.2901961f, 0.03529412f ) );
			}
			else
			{
				// Passing the current value makes the other guides tween from their present colour
				// back to white, so a previously highlighted guide fades out.
				SetTweenColorAnime( tweens[ i ], false, tweens[ i ].value );
			}
		}
	}

	//--------------------------------------------------------------------------
	// 用語解説-ページタイトルの文字列を設定する.
	//--------------------------------------------------------------------------
	private void SetHowToPage( )
	{
        UILabel	eLabel	=	m_Contents01_H.GetComponentInChildren<UILabel>( );
        // The title is the ParamName text, a space, then the SYSTEM page text; [PAGE] is then
        // replaced with the unpadded page number, for example 2.
        string	eStr	=	MOB_ParamMessageManager.Instance.GetMessage(	MOB_ParamMessageManager.SHEET.PARAM_NAME,
																				"_TXT_ParamName_HowToPlay"	);
        eStr    +=  " ";
        eStr    +=  MOB_ParamMessageManager.Instance.GetMessage(	MOB_ParamMessageManager.SHEET.SYSTEM,
                                                                        "_TXT_SYSTEM_Page"                  );
        eLabel.text	=	eStr.Replace(	"[PAGE]",
										m_Controller.GetPage( ).ToString( )	);
	}

	//--------------------------------------------------------------------------
	// 用語解説画像を設定する.
	//--------------------------------------------------------------------------
	private void SetHowToSprite( )
	{
		UI2DSprite	eSprite	=	m_HowTo_P.GetComponentInChildren<UI2DSprite>( );
		// Page 4 loads "OutGame/HowTo/Texture/UI_HowTo_Picture04"; Resources.Load returns null
		// when no sprite exists at that path, which leaves the sprite empty.
		Sprite	eTex	=	Resources.Load<Sprite>(
							"OutGame/HowTo/Texture/" + "UI_HowTo_Picture" + m_Controller.GetPage( ).ToString( "00" )	 );
		eSprite.sprite2D	=	eTex;
	}

	//--------------------------------------------------------------------------
	// 用語解説のドキュメントを設定する.
	//--------------------------------------------------------------------------
	private void SetHowToText( )
	{
		MOB_LabelLocalizer	eLabel	=	m_HowTo_L.GetComponentInChildren<MOB_LabelLocalizer>( );
		// Unlike the two-digit sprite and guide names, the text key pads the page to three digits,
		// for example _TXT_HowToPlay_004.
		eLabel.SetText( MOB_ParamMessageManager.SHEET.HOW_TO_PLAY, "_TXT_HowToPlay_" + m_Controller.GetPage().ToString( "000" ) );
		eLabel.UpdateText( );
	}
}
