/*
 * Runs the title screen's own input states on top of the base controller's opening, ready and
 * closing phases. During opening it blocks input and shows the activity indicator until
 * authentication and the fade have finished, and it reports a user-data error once. The store-sync
 * button, and the social buttons when the player is not yet authenticated, start a request, call
 * BeginNetwork and set mState to STORE or LOGIN. UpdateState_READY then polls each frame, and the
 * wait routine calls EndNetwork and returns to INPUT once the request settles.
 */
using UnityEngine;

public class MOB_OutGame_TitleController : MOB_OutGameBaseController
{
	//==============================
	// インスペクタで指定.
	//==============================
	[SerializeField]
	private MOB_OutGame_TitleView		m_View	=	null;

	//==============================
	// private定義.
	//==============================
	/// <summary>
	/// 状態
	/// </summary>
	private enum STATE
	{
        /// <summary>
        /// Idle: only button handlers change the state.
        /// </summary>
        INPUT,
        /// <summary>
        /// Waiting for authentication to finish.
        /// </summary>
        LOGIN,
        /// <summary>
        /// Waiting for the purchase manager to report ready after a restore request.
        /// </summary>
        STORE,
	}

	/// <summary>
	/// 状態
	/// </summary>
	private STATE						mState	=	STATE.INPUT;
	    
	//--------------------------------------------------------------------------
	// オープニングの終了 
	//--------------------------------------------------------------------------
	protected override bool IsEndOpenAnimation( )
	{
		//認証中は待つ.
		if( OBMEREX_SocialManager.Instance.IsAuthenticateing( ) == true )
		{
			// Opening cannot finish while authentication is still running, which keeps input
			// blocked by BeginState_OPENING.
			return	false;
		}

		//フェードアウトの終了を待つ.
		if( MOB_MainSystem.Instance.IsEndFade( ) == false )
		{
			return	false;
		}

		return	true;
	}

	//--------------------------------------------------------------------------
	// オープニングの開始 
	//--------------------------------------------------------------------------
	protected override void BeginState_OPENING( int pre_state )
	{
		//ネットワークで操作できないようにする.
		BeginNetwork( );

		//ユーザデータ関連のエラーであればポップアップを開く.
		if( MOB_UserData.Instance.IsErrorData( ) == true )
		{
			string eMessage	=	MOB_ParamMessageManager.Instance.GetMessage( MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_SYS_Pop_ErrorUserData" );
			MOB_PopupManager.Instance.Open(	eMessage, MOB_PopupManager.PopupType.SINGLE, null, null, null );
			MOB_UserData.Instance.SetDataError( false );
		}
	}

	//--------------------------------------------------------------------------
	// オープニング処理.
	//--------------------------------------------------------------------------
	protected override void UpdateState_OPENING( )
	{
	}

	//--------------------------------------------------------------------------
	// オープニング終了 
	//--------------------------------------------------------------------------
	protected override void EndState_OPENING( int next_state )
	{
		//ネットワークで操作できるようにする.
		EndNetwork( );
	}

	//--------------------------------------------------------------------------
	// 遊んでいる際の処理.
	//--------------------------------------------------------------------------
	protected override void UpdateState_READY( )
	{
		// INPUT has nothing to poll, because the button handlers start every transition.
		switch( mState )
		{
		case STATE.INPUT:
			break;
		case STATE.LOGIN: 
			UpdateLoginWait();
			break;
        case STATE.STORE:
            UpdateStoreWait();
            break;
		}
	}

	//--------------------------------------------------------------------------
	// クロージング終了 
	//--------------------------------------------------------------------------
	protected override bool IsEndCloseAnimation( )
	{
		//フェードアウトの終了を待つ.
		if( MOB_MainSystem.Instance.IsEndFade( ) == false )
		{
			return	false;
		}

		return	true;
	}
	    
	//--------------------------------------------------------------------------
	// ストア同期ボタン押した時の処理.
	//--------------------------------------------------------------------------
	public void OnButtonStoreSync()
	{
        Debug.Log("OnButtonStoreSync");

		//リストア要求し状態を更新する.
		MOB_InAppPurchaseManager.Instance.RequestRestore( );
		// Input stays blocked until UpdateStoreWait sees IsReady return true.
		BeginNetwork( );
		mState	=	STATE.STORE;
    }

	//--------------------------------------------------------------------------
	// 実績ボタン押した時の処理.
	//--------------------------------------------------------------------------
	public void OnButtonAchievement( )
	{
		OnButtonGameCenter( true );
	}

	//--------------------------------------------------------------------------
	// ゲームセンターボタン押した時の処理.
	//--------------------------------------------------------------------------
	public void OnButtonLeaderboard()
	{
		OnButtonGameCenter( false );
	}

	//--------------------------------------------------------------------------
	// ゲームセンター押した時の処理.
	//--------------------------------------------------------------------------
	private void OnButtonGameCenter( bool achievement )
	{
		Debug.Log("OnButtonGameCenter");
		
		// When the player is already authenticated, the requested screen opens at once. Otherwise
		// this press only starts authentication, and UpdateLoginWait returns to INPUT without
		// opening anything, so the player must press the button again.
		if (OBMEREX_SocialManager.Instance.IsAuthenticated() == true )
		{
			if (achievement)
			{
				OBMEREX_SocialManager.Instance.ShowAchievements();
			}
			else
			{
				OBMEREX_SocialManager.Instance.ShowLeaderboard();
			}
		}
		else
		{
			//-----------------------
			//ここで初めて認証される.
			//-----------------------
			//GameCenterの認証要求.
			OBMEREX_SocialManager.Instance.Authenticate();

			//ネットワークで操作できないようにする.
			BeginNetwork();

			//状態をログインに更新する.
			mState	=	STATE.LOGIN;
		}
	}

	//--------------------------------------------------------------------------
	// ゲームスタートボタン押した時の処理.
	//--------------------------------------------------------------------------
	public void OnButtonGo( )
	{
		// Starting the game is ignored while authentication is in progress.
		if( OBMEREX_SocialManager.Instance.IsAuthenticateing( ) == true )
		{
			return;
		}

		// Stays null when the player is not authenticated, and that null is what
		// SetupCurrentUserSaveData receives.
		string	eCurrentGameCenterId	=	null;
		if( OBMEREX_SocialManager.Instance.IsAuthenticated( ) == true )
		{
			//GameCenter にログインしていたらプレイヤーIDを取得する.
			eCurrentGameCenterId	=	OBMEREX_SocialManager.Instance.GetGameCenterId( );
		}

		//プレイヤーIDを基にして保存用データを準備する.
		MOB_UserData.Instance.SetupCurrentUserSaveData( eCurrentGameCenterId );

		//次の画面をロードする.
		MOB_SceneManager.Instance.LoadLevel(	MOB_SceneManager.SCENE_ID.ENTRANCE,
													MOB_SceneManager.SCENE_ANIM_TYPE.FADE	);
	}

	//--------------------------------------------------------------------------
	// ログインした経過をみる.
	//--------------------------------------------------------------------------
	private void UpdateLoginWait()
	{
		// The wait ends as soon as authentication stops, whether or not it succeeded.
		if (OBMEREX_SocialManager.Instance.IsAuthenticateing() == true )
		{
			return;
		}

		//通常状態に戻す.
		mState	=	STATE.INPUT;
		EndNetwork();
	}
	
	//--------------------------------------------------------------------------
	// ストアの経過をみる.
	//--------------------------------------------------------------------------
	private void UpdateStoreWait()
	{
		// Input stays blocked for as long as the purchase manager is not ready.
		if (MOB_InAppPurchaseManager.Instance.IsReady( ) == false )
		{
			return;
		}

		//通常状態に戻す.
		mState	=	STATE.INPUT;
		EndNetwork();
	}

	//--------------------------------------------------------------------------
	// ネットワーク操作を開始する.
	//--------------------------------------------------------------------------
	private void BeginNetwork()
	{
		// Shows the activity indicator and blocks all input; EndNetwork undoes both.
		OBMEREX_ActivityIndicator.Instance.SetEnable( true );
		MOB_MainSystem.Instance.InputEnable( false );
	}

	//--------------------------------------------------------------------------
	// ネットワーク操作を終了する.
	//--------------------------------------------------------------------------
	private void EndNetwork()
	{
		// Reverses BeginNetwork in the same two calls.
		OBMEREX_ActivityIndicator.Instance.SetEnable( false );
		MOB_MainSystem.Instance.InputEnable( true );
	}
}
