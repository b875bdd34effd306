/*
 * Runs the how-to-play screen. Start counts the HOW_TO_PLAY message table to get the page total,
 * has the view make one guide per page, and sets the first view. The page buttons move a 1-based
 * page number that wraps at both ends. Open and close wait for the EndOpenAnimation and
 * EndCloseAnimation messages before the base state machine moves on.
 */
using UnityEngine;

/// <summary>
/// MOB_あそびかた説明のコントローラ
/// </summary>
public class MOB_OutGame_HowToPlayController : MOB_OutGameBaseController 
{
    //----------------------------------------------------------------
    //  SerializeField
    //----------------------------------------------------------------
    [SerializeField]
    private MOB_OutGame_HowToPlayView   m_View;

    //----------------------------------------------------------------
    //  Private Member
    //----------------------------------------------------------------
    private bool m_EndOpenAnimation;
    private bool m_EndCloseAnimation;
    
    /// <summary>
    /// 1-based; it stays between 1 and m_MaxPage while the table has rows.
    /// </summary>
    private int         m_Page      =   1;      // 現在のページ.
    private int         m_MaxPage   =   1;      // ページ数.

    //----------------------------------------------------------------
    //  Public Methods
    //----------------------------------------------------------------
    void EndOpenAnimation()
    {
        m_EndOpenAnimation  = true;
    }

    void EndCloseAnimation()
    {
        m_EndCloseAnimation = true;
    }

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
        m_View.ClosingAnimation();
    }

    #endregion State CLOSING

    // プロパティの登録.
    void Start()
    {
        //プロパティからページの最大値を取得.
        m_MaxPage   = OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessageTable( MOB_ParamMessageManager.SHEET.HOW_TO_PLAY ).Count;

        // ページ用ガイドの初期化.
        m_Page      = 1;

        // ガイドシート作成.
        for( int i = 0 ; i < m_MaxPage ; i++ )
        {
            // Guides are numbered 1 to m_MaxPage, matching m_Page; an empty table makes none.
            m_View.CreateGuide( i + 1 );
        }
        
        // 初期セット.
        m_View.SetView();
    }

    /// <summary> ページ取得 </summary>
    public int GetPage()
    {
        return m_Page;
    }

    /// <summary> ボタン タイトルへ </summary>
    public void OnButtonTitle()
    {
        OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.TITLE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE );
    }
    
    /// <summary> ボタン 戻る </summary>
    public void OnButtonBack()
    {
        OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.ENTRANCE, MOB_SceneManager.SCENE_ANIM_TYPE.NONE );
    }

    /// <summary> ボタン 戻るページ </summary>
    public void OnButtonBackPage()
    {
        --m_Page;
        // Wraps to the last page: with 3 pages, Back from page 1 gives 0 and then 3. With an empty
        // table m_MaxPage is 0 and the page becomes 0.
        if( m_Page < 1 ) m_Page = m_MaxPage;
        
        // The page changes before PageAnimation_S starts, so GetPage already returns the new page
        // during it.
        m_View.PageAnimation_S();
    }

    /// <summary> ボタン 次ページ </summary>
    public void OnButtonNextPage()
    {
        ++m_Page;
        // Wraps to the first page: with 3 pages, Next from page 3 gives 4 and then 1.
        if( m_Page > m_MaxPage ) m_Page = 1;
        
        m_View.PageAnimation_S();
    }

}
