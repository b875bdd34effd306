/*
 * Drives the difficulty screen's visuals for the selected song. On start it fills the scrolling
 * balloon text, the song's info text and its artwork sprite, and it runs the open, close and
 * toggle animations as NGUI tweens. Open and close start every tween together, but only the
 * locator's two-step chain reports back, by sending EndOpenAnimation or EndCloseAnimation to this
 * GameObject by name. The toggle shrinks the toggle button and album panel, swaps artwork and
 * album data while they are flat, then grows them back. Initialize first flattens or hides each
 * animated part so the opening tweens start from an unseen state.
 */
using UnityEngine;

/// <summary>
/// 楽曲説明.
/// </summary>
public class MOB_OutGame_DifficultyOptionView : MOB_OutGameBaseView
{
    public enum ViewDataType
    {
        ARTWORK,
        ALBUMDATA,
    }
    /// <summary>
    /// Which of the two panels is showing. It starts at ARTWORK, the enum's default value, and only
    /// ExchangeAlbumData changes it.
    /// </summary>
    private ViewDataType        m_ViewType;

    [SerializeField]
    private MOB_OutGame_DifficultyOptionController  m_Controller;
    [SerializeField]
    private GameObject  m_Locator;
    [SerializeField]
    private GameObject  m_ArtWork;
    [SerializeField]
    private GameObject  m_ButtonBack;
    [SerializeField]
    private GameObject  m_ButtonToggle;
    [SerializeField]
    private GameObject  m_Difficulty;
    [SerializeField]
    private GameObject  m_Contents01_D;
    [SerializeField]
    private GameObject  m_Album;
    [SerializeField]
    private UILabel     m_AlbumDataText;

    // Initialize
    protected override void Initialize()
    {
        // Each part is set to zero X scale (Y and Z untouched) and the contents to alpha 0,
        // matching the from values the opening tweens use, so nothing shows before
        // OpeningAnimation runs.
        m_Album.transform.SetLocalScaleX( 0f );
        
        m_ButtonBack.transform.SetLocalScaleX( 0f );
        m_ButtonToggle.transform.SetLocalScaleX( 0f );
        TweenScale[] diff_scale_tweens = m_Difficulty.GetComponentsInChildren<TweenScale>();
        foreach( TweenScale diff_tween in diff_scale_tweens )
        {
            diff_tween.transform.SetLocalScaleX( 0f );
        }
        
        m_Contents01_D.GetComponent<UIWidget>().alpha   = 0f;
    }

    // 説明スクロール
    void Start()
    {
        // Text and artwork are filled once. SetLocatorText returns early on a screen with no
        // locator, and the two album setters leave their targets untouched when the selected song
        // has no user data.
        this.SetLocatorText();
        this.SetAlbumDataText();
        this.SetAlbumDataArtWork();
    }

    /// <summary>
    /// テキストセット
    /// </summary>
    void SetLocatorText()
    {
        if( m_Locator == null ) return;
        
        // The balloon entry is looked up by the loaded scene's name and supplies the key prefix,
        // the key count and the scroll label's limit.
        MOB_List_Balloon param  = OBMEREX_SingletonMonoBehaviour<MOB_ParamManager>.Instance.GetBalloon( Application.loadedLevelName );
        OBMEREX_ScrollLabel  scroll = new OBMEREX_ScrollLabel(  m_Locator.GetComponentInChildren<UILabel>(),
                                                        param.limit,
                                                        0f );

        for( int i = 0; i < param.key_count; i++ )
        {
            // Each message key is the prefix plus a three-digit index; for example prefix "abc"
            // with i = 7 gives "abc007". Indices whose message is null or empty are skipped.
            string key  = param.key + i.ToString( "000" );
            string text = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( MOB_ParamMessageManager.SHEET.BALLOON, key );
            if( string.IsNullOrEmpty( text ) ) continue;
            
            scroll.AddMessage( text );
        }
        // Scrolling starts once all keys have been tried, even if no message was added.
        scroll.StartScrollTween();
    }
    
    /// <summary>
    /// Scaleアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenLocatorAnime( TweenScale _tween, bool _in )
    {
        // With _in true this is the first open step: X scale grows from 0 to 1, then
        // SetNextTweenAlphaLocatorAnime runs. With _in false it is the last close step: X shrinks
        // to 0, then EndCloseAnimation is sent.
        if( _tween == null ) return;
        
        _tween.enabled  = true;
        _tween.eventReceiver    = this.gameObject;
        _tween.callWhenFinished = ( _in )? "SetNextTweenAlphaLocatorAnime": "EndCloseAnimation";
        _tween.from = ( _in )? new Vector3( 0f, 1f, 1f ): Vector3.one;
        _tween.to   = ( _in )? Vector3.one: new Vector3( 0, 1f, 1f );
        // ResetToBeginning puts the tween back at its from value, so it replays in the direction
        // just set.
        _tween.ResetToBeginning();
    }
    /// <summary>
    /// Alphaアニメーションセット
    /// </summary>
    /// <param name="_tween"></param>
    /// <param name="_in"></param>
    void SetTweenLocatorAnime( TweenAlpha _tween, bool _in )
    {
        // With _in true this is the last open step (alpha 0 to 1, then EndOpenAnimation). With _in
        // false it is the first close step (alpha 1 to 0, then SetNextTweenScaleLocatorAnime). The
        // callbacks are method names looked up on this GameObject, so renaming those methods
        // breaks the chain.
        if( _tween == null ) return;
        
        _tween.enabled  = true;
        _tween.eventReceiver    = this.gameObject;
        _tween.callWhenFinished = ( _in )? "EndOpenAnimation": "SetNextTweenScaleLocatorAnime";
        _tween.from = ( _in )? 0: 1;
        _tween.to   = ( _in )? 1: 0;
        _tween.ResetToBeginning();
    }

    /// <summary>
    /// Reached only by the locator alpha tween's finish message during a close; it starts the
    /// shrink step.
    /// </summary>
    void SetNextTweenScaleLocatorAnime()
    {
        this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenScale>(), false );
    }

    /// <summary>
    /// Reached only by the locator scale tween's finish message during an open; it starts the
    /// fade-in step.
    /// </summary>
    void SetNextTweenAlphaLocatorAnime()
    {
        this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenAlpha>(), true );
    }
    
    void SetTweenScaleAnime( TweenScale _tween, bool _in )
    {
        if( _tween == null ) return;
        
        _tween.enabled  = true;
        // Clears any callback left on the tween, such as ToggleAnimation_C on the album tween, so
        // a plain open or close does not set it off.
        _tween.eventReceiver    = null;
        _tween.callWhenFinished = string.Empty;
        _tween.from = ( _in )? new Vector3( 0f, 1f, 1f ): Vector3.one;
        _tween.to   = ( _in )? Vector3.one: new Vector3( 0, 1f, 1f );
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
        
        _tween.enabled  = true;
        _tween.eventReceiver    = null;
        _tween.callWhenFinished = string.Empty;
        _tween.from = ( _in )? 0: 1;
        _tween.to   = ( _in )? 1: 0;
        _tween.ResetToBeginning();
    }

    void SetAlbumDataArtWork()
    {
        // 楽曲情報取得.
        int music_id = MOB_OutGame_DifficultyOptionModel.GetSelectMusic();
        // The id comes from MOB_OutGame_DifficultyOptionModel, where the entrance screen's
        // OnButtonAlbum passes the chosen song's music_id to SelectMusic.
        MOB_UserDataMusic param = OBMEREX_SingletonMonoBehaviour<MOB_UserData>.Instance.GetMusicList( music_id );
        if( param == null ) return;

        UISprite sprite = m_ArtWork.GetComponent<UISprite>();

        sprite.spriteName   = param.GetParam().icon_asset_id;
    }

    void SetAlbumDataText()
    {
        // 楽曲情報取得.
        int music_id = MOB_OutGame_DifficultyOptionModel.GetSelectMusic();
        MOB_UserDataMusic param = OBMEREX_SingletonMonoBehaviour<MOB_UserData>.Instance.GetMusicList( music_id );
        if( param == null ) return;

        // The song's info_key picks its text from the MUSIC_INFO sheet.
        m_AlbumDataText.text    = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( MOB_ParamMessageManager.SHEET.MUSIC_INFO, param.GetParam().info_key );
    }
    
    /// <summary>
    /// トグルアニメーション_縮小中.
    /// </summary>
    public void ToggleAnimation_S()
    {
        UITweener tween;
        // Both parts shrink to zero width at once; only the album tween's finish carries the
        // toggle on.
        tween   = m_ButtonToggle.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, false );

        tween   = m_Album.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, false );
        // This callback is set after SetTweenScaleAnime because that call clears eventReceiver and
        // callWhenFinished; in the other order ToggleAnimation_C would never run.
        tween.eventReceiver     = this.gameObject;
        tween.callWhenFinished  = "ToggleAnimation_C";
    }
    
    /// <summary>
    /// トグルアニメーション_拡大中.
    /// </summary>
    public void ToggleAnimation_C()
    {
        // The swap happens while both parts are flat, so the change is not seen. The grow tweens
        // below also clear the album callback, which keeps the toggle from repeating.
        this.ExchangeAlbumData();
        
        UITweener tween;
        tween   = m_ButtonToggle.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, true );

        tween   = m_Album.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, true );
    }

    /// <summary>
    /// データの切り替え
    /// </summary>
    public void ExchangeAlbumData()
    {
        UILabel label   = m_ButtonToggle.GetComponentInChildren<UILabel>();
        // From ARTWORK the artwork object is hidden and the state becomes ALBUMDATA; from
        // ALBUMDATA it is shown again, so two calls return to the start. Each case also reloads
        // the toggle button's label from the PARAM_NAME sheet.
        switch( m_ViewType )
        {
        case ViewDataType.ARTWORK:
            m_ViewType  = ViewDataType.ALBUMDATA;
            m_ArtWork.SetActive( false );

            label.text  = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( MOB_ParamMessageManager.SHEET.PARAM_NAME, "_TXT_ParamName_MusicArtWork" );

            break;
            
        case ViewDataType.ALBUMDATA:
            m_ViewType  = ViewDataType.ARTWORK;
            m_ArtWork.SetActive( true );

            label.text  = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( MOB_ParamMessageManager.SHEET.PARAM_NAME, "_TXT_ParamName_MusicInfomation" );

            break;
        }
    }
    /// <summary>
    /// トグルアニメーション_終了指定.
    /// </summary>
    public void ToggleAnimation_E()
    {
        // Only writes to the log.
        Debug.Log( "ToggleAnimation_E" );
    }
    
    /// <summary>
    /// オープニングアニメーション.
    /// </summary>
    public void OpeningAnimation()
    {
        UITweener tween;
        // Only the locator tween reports back; the open state ends when its alpha step finishes,
        // or at once on a screen without a locator. The other tweens run alongside it with no
        // callback.
        if( m_Locator == null ) this.gameObject.SendMessage( "EndOpenAnimation" );
        else this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenScale>(), true );

        tween   = m_Album.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, true );

        tween   = m_ButtonBack.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, true );

        tween   = m_ButtonToggle.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, true );

        tween   = m_Contents01_D.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, true );

        // エフェクトのセット.
        TweenScale[] diff_scale_tweens = m_Difficulty.GetComponentsInChildren<TweenScale>();
        // Every TweenScale under the difficulty object grows back, the same set that Initialize
        // flattened.
        for( int i = 0 ; i < diff_scale_tweens.Length ; i++ )
        {
            diff_scale_tweens[i].enabled = true;
            this.SetTweenScaleAnime( diff_scale_tweens[i], true );
        }
    }
    
    /// <summary>
    /// クローズアニメーション.
    /// </summary>
    public void ClosingAnimation()
    {
        UITweener tween;
        // The close starts with the locator's alpha step, so EndCloseAnimation fires only after
        // both locator steps, or at once on a screen without a locator.
        if( m_Locator == null ) this.gameObject.SendMessage( "EndCloseAnimation" );
        else this.SetTweenLocatorAnime( m_Locator.GetComponentInChildren<TweenAlpha>(), false );

        tween   = m_Album.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, false );

        tween   = m_ButtonBack.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, false );

        tween   = m_ButtonToggle.GetComponent<TweenScale>();
        this.SetTweenScaleAnime( (TweenScale)tween, false );

        tween   = m_Contents01_D.GetComponent<TweenAlpha>();
        this.SetTweenAlphaAnime( (TweenAlpha)tween, false );

        // エフェクトのセット.
        TweenScale[] diff_scale_tweens = m_Difficulty.GetComponentsInChildren<TweenScale>();
        // The same set shrinks again on close.
        for( int i = 0 ; i < diff_scale_tweens.Length ; i++ )
        {
            diff_scale_tweens[i].enabled = true;
            this.SetTweenScaleAnime( diff_scale_tweens[i], false );
        }
    }
}
