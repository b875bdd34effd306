/*
 * Controls the entrance screen through the base controller's states. LOADING waits until the
 * view's grid has children, and OPENING waits for the view to send EndOpenAnimation. READY shows
 * the character and polls any store purchase, and CLOSING waits for EndCloseAnimation. Start
 * builds one album button per user song plus the how-to-play button. Those buttons call back into
 * the public handlers, which switch scenes or start a purchase.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MOB_初期画面のコントローラ
/// </summary>
public class MOB_OutGame_EntranceController : MOB_OutGameBaseController 
{
    //----------------------------------------------------------------
    //  SerializeField
    //----------------------------------------------------------------
    [SerializeField]
    private MOB_OutGame_EntranceView    m_View;

    //----------------------------------------------------------------
    //  Private Member
    //----------------------------------------------------------------
    private bool m_EndOpenAnimation;
    private bool m_EndCloseAnimation;

    /// <summary>
    /// NORMAL or STORE. STORE is entered only through a purchase request and left when the purchase
    /// manager reports ready.
    /// </summary>
    private STATE   m_State; 
    private enum STATE
    {
        NORMAL,
        STORE,
    }

    //----------------------------------------------------------------
    //  Public Methods
    //----------------------------------------------------------------
    void EndOpenAnimation()
    {
        // Reached by message name rather than by a direct call: the view's locator tween chain
        // sends EndOpenAnimation when the opening finishes.
        m_EndOpenAnimation = true;
    }

    void EndCloseAnimation()
    {
        m_EndCloseAnimation = true;
    }

    #region State LOADING

    // 待ち処理
    protected override bool IsLoading()
    {
        // Loading lasts until the grid holds a child. Start always adds the how-to-play button, so
        // even an empty song list ends it.
        return( !m_View.IsCreateEnd() );
    }

    // ロード終了処理
    protected override void EndState_LOADING( int next_state )
    {
        // Re-enables the grid so it lays out the buttons made during loading.
        m_View.GridEnable();
    }

    #endregion State LOADING

    #region State OPENING

    // 開始待ち処理
    protected override bool IsEndOpenAnimation()
    {
        if( !m_EndOpenAnimation ) return false;

        return true;
    }
    
    // アニメーション開始処理
    protected override void BeginState_OPENING( int pre_state )
    {
        m_View.OpeningAnimation();
    }

    #endregion State OPENING

    #region State READY
    // キャラアニメーション開始処理
    protected override void BeginState_READY( int pre_state )
    {
        m_View.CharacterAnimation( true );
    }

    // 状態アップデート処理
    protected override void UpdateState_READY()
    {
        switch( m_State )
        {
        case STATE.NORMAL:
            break;
            
        // ストア中
        case STATE.STORE:
            // Checked on each READY update. While STORE lasts, input stays off and the activity
            // indicator stays on until IsReady returns true.
            if( OBMEREX_SingletonMonoBehaviour<MOB_InAppPurchaseManager>.Instance.IsReady() )
            {
                this.EndStore();
            }
            break;
        }
    }

    // [ストア購入開始処理]
    void BeginStore()
    {
        m_State = STATE.STORE;
        // Indicator and input are switched together here and undone together in EndStore.
        OBMEREX_SingletonMonoBehaviour<OBMEREX_ActivityIndicator>.Instance.SetEnable( true );
        OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.InputEnable( false );
    }

    // [ストア購入終了処理]
    void EndStore()
    {
        m_State = STATE.NORMAL;
        OBMEREX_SingletonMonoBehaviour<OBMEREX_ActivityIndicator>.Instance.SetEnable( false );
        OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.InputEnable( true );
    }
    #endregion State READY

    #region State CLOSING

    // 終了待ち処理
    protected override bool IsEndCloseAnimation()
    {
        if( !m_EndCloseAnimation ) return false;

        return true;
    }

    // アニメーション開始処理
    protected override void BeginState_CLOSEING( int pre_state )
    {
        // The character holder is hidden before the close tweens start.
        m_View.CharacterAnimation( false );
        m_View.ClosingAnimation();
    }

    #endregion State CLOSING

    
    void Start()
    {
        // Skips building when the grid already has children, so buttons are not made twice.
        if( m_View.IsCreateEnd() ) return;

        List<MOB_UserDataMusic> userMusicList   = OBMEREX_SingletonMonoBehaviour<MOB_UserData>.Instance.GetMusicList();
        for( int i = 0 ; i < userMusicList.Count ; i++ )
        {
            m_View.CreateAlbum( userMusicList[i] );
        }

        // Made after every album, so it is the grid's last child.
        m_View.CreateHowToPlay();
    }

    #region Button Event Methods
    // タイトルに戻るボタン.
    public void OnButtonTitle()
    {
        Debug.Log( "OnButtonTitle()" );
        OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.TITLE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE );
    }
    
    // キャラ選択ボタン.
    public void OnChangeCharacter()
    {
        Debug.Log( "OnChangeCharacter()" );
    }

    // アルバム選択ボタン.
    public void OnButtonAlbum( MOB_UserDataMusic music_param )
    {
        Debug.Log( "OnButtonAlbum()" + music_param.GetParam().music_id );
        
        // 難易度選択画面に遷移.
        MOB_OutGame_DifficultyOptionModel.SelectMusic( music_param.GetParam().music_id );
        // SelectMusic runs before the scene load, so the id is in place when the difficulty view
        // reads it back with GetSelectMusic.
        OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.DIFFICULTY, MOB_SceneManager.SCENE_ANIM_TYPE.NONE );
    }

    // アルバム購入ボタン.
    public void OnButtonUnlockAlbum( MOB_UserDataMusic music_param )
    {
        Debug.Log( "OnButtonUnlockAlbum()" + music_param.GetParam().unlock_content_id );

        // The purchase is requested before BeginStore blocks input. Its outcome is only noticed
        // through IsReady in UpdateState_READY.
        OBMEREX_SingletonMonoBehaviour<MOB_InAppPurchaseManager>.Instance.RequestPurchase( music_param.GetParam().unlock_content_id );
        this.BeginStore();
    }
    
    // あそびかた画面に遷移ボタン.
    public void OnButtonHowToPlay()
    {
        Debug.Log( "OnButtonHowToPlay()" );

        OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.HOWTOPLAY, MOB_SceneManager.SCENE_ANIM_TYPE.NONE );
    }
    #endregion //Button Event Methods
}
