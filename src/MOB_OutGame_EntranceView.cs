/*
 * Builds and animates the entrance screen. At the controller's request it creates album buttons
 * and a how-to-play button under the scroll grid, each flat in X, each with a
 * MOB_OutGame_EntranceViewAlbum component that forwards its click to the controller.
 * OpeningAnimation and ClosingAnimation start every tween at once. The locator's chain (scale then
 * alpha on open, alpha then scale on close) sends EndOpenAnimation or EndCloseAnimation to this
 * GameObject when done. It also spawns the looping character model on the UI layer and shows the
 * scroll guides only while the scroll bar is visible.
 */
using UnityEngine;

/// <summary>
/// MOB_初期画面のView
/// </summary>
public class MOB_OutGame_EntranceView : MOB_OutGameBaseView 
{
    //----------------------------------------------------------------
    //  SerializeField
    //----------------------------------------------------------------
    [SerializeField]
    private MOB_OutGame_EntranceController      m_Controller;

    [SerializeField]
    private GameObject  m_ButtonAlbumPrefab;
    [SerializeField]
    private GameObject  m_ButtonHowToPlayPrefab;
    [SerializeField]
    private Transform   m_ScrollViewGridTransform;
    /// <summary>
    /// Prefab cloned by CharacterAnimation; the clone needs an Animation with a clip named "Skip".
    /// </summary>
    [SerializeField]
    private GameObject  m_model;
    [SerializeField]
    private GameObject  m_Locator;
    [SerializeField]
    private GameObject  m_Contents01_P;
    [SerializeField]
    private GameObject  m_Contents02_M;
    [SerializeField]
    private GameObject  m_ScrollArea;
    /// <summary>
    /// Parent of the spawned model; switching this object off is what hides the character.
    /// </summary>
    [SerializeField]
    private Transform   m_ModelTransform;
    [SerializeField]
    private GameObject  m_ScrollBar;
    [SerializeField]
    private GameObject  m_ScrollGuideParent;
    [SerializeField]
    private UISprite    m_ScrollGuideL;
    [SerializeField]
    private UISprite    m_ScrollGuideR;

    // Initialize
    protected override void Initialize()
    {
        // タイルウィンドウ初期化.
        TweenScale[] area_scale_tweens = m_ScrollViewGridTransform.GetComponentsInChildren<TweenScale>();
        // Flattens any TweenScale already under the grid. Buttons made later by CreateAlbum and
        // CreateHowToPlay start flat on their own.
        foreach( TweenScale area_tween in area_scale_tweens )
        {
            area_tween.transform.SetLocalScaleX( 0f );
        }
        TweenAlpha[] area_alpha_tweens   = m_ScrollArea.GetComponentsInChildren<TweenAlpha>();
        foreach( TweenAlpha area_tween in area_alpha_tweens )
        {
            UIWidget    widget  = area_tween.transform.GetComponent<UIWidget>();
            // Alpha tweens whose object has no UIWidget are left as they are.
            if( widget != null ) widget.alpha   = 0f;
        }
        
        // コンテンツ初期化.
        m_Contents01_P.GetComponent<UIWidget>().alpha   = 0f;
        // Both contents start transparent so the opening fade-in starts from 0.
        m_Contents02_M.GetComponent<UIWidget>().alpha   = 0f;
    }
    
    void Start()
    {
        // The locator must have a UILabel child, since SetLocatorText reads it with no null check.
        this.SetLocatorText();
    }
    
    /// <summary>
    /// テキストセット
    /// </summary>
    void SetLocatorText()
    {
        MOB_List_Balloon param  = OBMEREX_SingletonMonoBehaviour<MOB_ParamManager>.Instance.GetBalloon( Application.loadedLevelName );
        OBMEREX_ScrollLabel  scroll = new OBMEREX_ScrollLabel(  m_Locator.GetComponentInChildren<UILabel>(),
                                                        param.limit,
                                                        0f );
        for( int i = 0; i < param.key_count; i++ )
        {
            // The key prefix plus a three-digit index makes each key; for example i = 12 appends
            // "012". Null or empty messages are skipped.
            string key  = param.key + i.ToString( "000" );
            string text = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( MOB_ParamMessageManager.SHEET.BALLOON, key );
            if( string.IsNullOrEmpty( text ) ) continue;
            
            scroll.AddMessage( text );
        }
        scroll.StartScrollTween();
    }

    /// <summary>
    /// Scaleアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenLocatorAnime( TweenScale _tween, bool _in )
    {
        if( _tween == null ) return;
        
        _tween.enabled          = true;
        _tween.eventReceiver    = this.gameObject;
        // On open, X scale goes from 0 to 1 and then SetNextTweenAlphaLocatorAnime runs. On close
        // this is the final step and sends EndCloseAnimation to this GameObject.
        _tween.callWhenFinished = ( _in )? "SetNextTweenAlphaLocatorAnime": "EndCloseAnimation";
        _tween.from = ( _in )? new Vector3( 0f, 1f, 1f ): Vector3.one;
        _tween.to   = ( _in )? Vector3.one: new Vector3( 0, 1f, 1f );
        _tween.ResetToBeginning();
    }

    /// <summary>
    /// Alphaアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenLocatorAnime( TweenAlpha _tween, bool _in )
    {
        if( _tween == null ) return;
        
        _tween.enabled          = true;
        _tween.eventReceiver    = this.gameObject;
        // The open chain ends here with EndOpenAnimation; the close chain starts here and hands on
        // to SetNextTweenScaleLocatorAnime.
        _tween.callWhenFinished = ( _in )? "EndOpenAnimation": "SetNextTweenScaleLocatorAnime";
        _tween.from = ( _in )? 0: 1;
        _tween.to   = ( _in )? 1: 0;
        _tween.ResetToBeginning();
    }

    void SetNextTweenScaleLocatorAnime()
    {
        // Second close step, reached from the alpha tween's finish message.
        this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenScale>(), false );
    }

    void SetNextTweenAlphaLocatorAnime()
    {
        // Second open step, reached from the scale tween's finish message.
        this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenAlpha>(), true );
    }
    
    /// <summary>
    /// Scaleアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenScaleAnime( TweenScale _tween, bool _in )
    {
        if( _tween == null ) return;
 
        _tween.enabled          = true;
        // No callback: these tweens run alongside the locator chain and nothing waits for them.
        _tween.eventReceiver    = null;
        _tween.callWhenFinished = string.Empty;
        _tween.from = ( _in )? new Vector3( 0f, 1f, 1f ): Vector3.one;
        _tween.to   = ( _in )? Vector3.one: new Vector3( 0f, 1f, 1f );
        _tween.ResetToBeginning();
    }
    /// <summary>
    /// Alphaアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenAlphaAnime( TweenAlpha _tween, bool _in )
    {
        if( _tween == null ) return;
        
        _tween.enabled          = true;
        _tween.eventReceiver    = null;
        _tween.callWhenFinished = string.Empty;
        _tween.from = ( _in )? 0: 1;
        _tween.to   = ( _in )? 1: 0;
        _tween.ResetToBeginning();
    }

    /// <summary>
    /// オープニングアニメーション.
    /// </summary>
    public void OpeningAnimation()
    {
        UITweener tween;
        // Only the locator reports completion, and on open its chain begins with the scale tween.
        tween   = m_Locator.GetComponentInChildren<TweenScale>();
        this.SetTweenLocatorAnime( (TweenScale)tween, true );

        tween   = m_Contents01_P.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, true );

        tween   = m_Contents02_M.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, true );

        tween   = m_ScrollBar.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, true );
        
        // タイルウィンドウ.
        for(int i = 0 ; i < m_ScrollViewGridTransform.childCount ; i++ )
        {
            // Only each direct child's own TweenScale plays; a child without one is passed over by
            // the null check in SetTweenScaleAnime.
            Transform child = m_ScrollViewGridTransform.GetChild( i );
            tween   = child.GetComponent<TweenScale>();
            this.SetTweenScaleAnime( (TweenScale)tween, true );
        }
        
        // スクロールガイド.
        TweenAlpha[] tweenList  = m_ScrollGuideParent.GetComponentsInChildren<TweenAlpha>();
        // Every guide alpha tween fades in; ScrollGuidesUpdate separately turns the whole guide
        // parent on or off.
        for( int i = 0 ; i < tweenList.Length ; i++ )
        {
            this.SetTweenAlphaAnime( tweenList[i], true );
        }
    }
    
    /// <summary>
    /// クローズアニメーション.
    /// </summary>
    public void ClosingAnimation()
    {
        UITweener tween;
        tween   = m_Locator.GetComponentInChildren<TweenAlpha>();
        // Close reverses the locator order: fade out first, then shrink.
        this.SetTweenLocatorAnime( (TweenAlpha)tween, false );

        tween   = m_Contents01_P.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, false );

        tween   = m_Contents02_M.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, false );

        tween   = m_ScrollBar.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, false );
        
        // タイルウィンドウ.
        for(int i = 0 ; i < m_ScrollViewGridTransform.childCount ; i++ )
        {
            Transform child = m_ScrollViewGridTransform.GetChild( i );
            tween   = child.GetComponent<TweenScale>();
            // Each button shrinks back to zero width.
            this.SetTweenScaleAnime( (TweenScale)tween, false );
        }
        
        // スクロールガイド.
        TweenAlpha[] tweenList  = m_ScrollGuideParent.GetComponentsInChildren<TweenAlpha>();
        for( int i = 0 ; i < tweenList.Length ; i++ )
        {
            this.SetTweenAlphaAnime( tweenList[i], false );
        }
    }

    public void ScrollGuidesUpdate()
    {
        UIScrollBar sBar    = m_ScrollArea.GetComponentInChildren<UIScrollBar>();
        if( sBar == null ) return;

        // Guides show only while the scroll bar's alpha is above 0.2; for example 0.5 shows them,
        // while 0.2 or 0.1 hides them. With no UIScrollBar under the scroll area nothing changes.
        m_ScrollGuideParent.SetActive( ( sBar.alpha > 0.2f ) );
    }

    /// <summary>
    /// 生成チェック.
    /// </summary>
    /// <returns></returns>
    public bool IsCreateEnd()
    {
        // True once any child exists, whether an album or the how-to-play button.
        return !( m_ScrollViewGridTransform.childCount == 0 );
    }

    /// <summary>
    /// モデルアニメーション.
    /// </summary>
    /// <param name="_in"></param>
    public void CharacterAnimation( bool _in )
    {
        // The holder is switched on or off; a model is created under it only when it shows.
        m_ModelTransform.gameObject.SetActive( _in );
        // For false the holder is switched off and nothing more happens, so any earlier model
        // stays under it. Each call with true instantiates another clone.
        if( !_in ) return;

        GameObject model= (GameObject)Instantiate( m_model );
        model.transform.parent          = m_ModelTransform;
        model.transform.localPosition   = Vector3.zero;
        model.transform.localScale      = Vector3.one;
        // The clone's root gets the UI layer here; LayerChange covers only its descendants.
        model.layer     = LayerMask.NameToLayer( "UI" );

        // 子にもレイヤを適用する
        LayerChange( model.transform );

        // アニメーションセット.
        Animation   ani     = model.GetComponent<Animation>();
        // The clip is set to loop before Play, so it repeats until the holder is switched off.
        ani["Skip"].wrapMode= WrapMode.Loop;
        ani.Play( "Skip" );
    }
    void LayerChange( Transform _object )
    {
        for (int i = 0; i < _object.childCount; i++)
        {
            Transform ChildTransform    = _object.GetChild( i );
            // Depth-first: each child gets the layer, then its own children, down to the leaves.
            ChildTransform.gameObject.layer = LayerMask.NameToLayer("UI");

            this.LayerChange( ChildTransform );  // リカーシブ.
        }
    }
    
    /// <summary>
    /// アルバムボタン生成.
    /// </summary>
    /// <param name="_music_param"></param>
    public void CreateAlbum( MOB_UserDataMusic _music_param )
    {
        GameObject wrk  = Instantiate( m_ButtonAlbumPrefab ) as GameObject;

        wrk.transform.parent    = m_ScrollViewGridTransform;
        wrk.transform.SetLocalPosition( 0, 0, 0 );
        // Starts at zero width, matching the from value of the opening scale tween.
        wrk.transform.SetLocalScale( 0, 1, 1 );

        // The component is added at runtime and given both the song and the controller, which
        // _OnButtonAlbum needs.
        MOB_OutGame_EntranceViewAlbum script= wrk.AddComponent<MOB_OutGame_EntranceViewAlbum>();
        script.m_MusicParam = _music_param;
        script.m_Controller = m_Controller;

        UIButton    button  = wrk.GetComponent<UIButton>();
        // The delegate names its method as a string, so renaming _OnButtonAlbum breaks the button.
        button.onClick.Add( new EventDelegate( script, "_OnButtonAlbum" ) );

        UISprite[]  arts    = wrk.GetComponentsInChildren<UISprite>();
        for( int i = 0 ; i < arts.Length ; i++ )
        {
            // Every UISprite in the clone, not only one, gets the song's icon asset name.
            arts[i].spriteName  = _music_param.GetParam().icon_asset_id;
        }

        // 再描画.
        UIGrid  grid    = m_ScrollViewGridTransform.GetComponent<UIGrid>();
        // The grid is enabled after each new button so it lays them out again.
        grid.enabled    = true;
    }

    /// <summary>
    /// あそびかたボタン生成.
    /// </summary>
    public void CreateHowToPlay()
    {
        GameObject wrk  = Instantiate( m_ButtonHowToPlayPrefab ) as GameObject;

        wrk.transform.parent    = m_ScrollViewGridTransform;
        wrk.transform.SetLocalPosition( 0, 0, 0 );
        wrk.transform.SetLocalScale( 0, 1, 1 );

        MOB_OutGame_EntranceViewAlbum script= wrk.AddComponent<MOB_OutGame_EntranceViewAlbum>();
        // Only the controller is set and m_MusicParam stays null. This button is wired to
        // _OnButtonHowToPlay, which does not read it.
        script.m_Controller = m_Controller;

        UIButton    button  = wrk.GetComponent<UIButton>();
        button.onClick.Add( new EventDelegate( script, "_OnButtonHowToPlay" ) );
        
        MOB_LabelLocalizer label    = wrk.GetComponentInChildren<MOB_LabelLocalizer>();
        // The label text comes from the PARAM_NAME sheet through the localizer.
        label.SetText( MOB_ParamMessageManager.SHEET.PARAM_NAME, "_TXT_ParamName_HowToPlay" );

        // 再描画.
        UIGrid  grid    = m_ScrollViewGridTransform.GetComponent<UIGrid>();
        grid.enabled    = true;
    }

    /// <summary>
    /// Grid更新を有効に.
    /// </summary>
    public void GridEnable()
    {
        UIGrid  grid    = m_ScrollViewGridTransform.GetComponent<UIGrid>();

        // Called by the controller when LOADING ends.
        grid.enabled    = true;
    }
}

/// <summary>
/// ボタンにイベントを仕込む.
/// </summary>
public class MOB_OutGame_EntranceViewAlbum : MonoBehaviour
{
    /// <summary>
    /// Null on the how-to-play button.
    /// </summary>
    public  MOB_UserDataMusic                   m_MusicParam;
    public  MOB_OutGame_EntranceController      m_Controller;
    
    /// <summary>
    /// アルバムクリック.
    /// </summary>
    public void _OnButtonAlbum()
    {
        // Unlocked songs go on to the difficulty screen; locked ones start a purchase instead.
        if( m_MusicParam.IsUnlocked() )
        {
            m_Controller.OnButtonAlbum( m_MusicParam );
        }
        else
        {
            m_Controller.OnButtonUnlockAlbum( m_MusicParam );
        }
    }
    
    public void _OnButtonHowToPlay()
    {
        m_Controller.OnButtonHowToPlay();
    }
}
