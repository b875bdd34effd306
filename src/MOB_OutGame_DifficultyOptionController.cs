/*
 * Difficulty selection screen, built on the out-game state machine. Entering OPENING and CLOSEING
 * starts the view's animations. The private EndOpenAnimation lets OPENING move on to READY, and
 * EndCloseAnimation makes IsCloseAnimating turn false. Entering READY plays the short audio of the
 * music chosen in MOB_OutGame_DifficultyOptionModel, and each difficulty button sends the game
 * straight into the in-game scene.
 */
using UnityEngine;

// ゲームのメイン系
public class MOB_OutGame_DifficultyOptionController : MOB_OutGameBaseController
{
	// ------------------------------------------------------------
	// inspector 編集

	// MVC
	   [SerializeField] private MOB_OutGame_DifficultyOptionView	m_View;

	// UI
	   [SerializeField] private GameObject m_ACPrefab;

	// ------------------------------------------------------------

	// ゲーム内データ
	private MOB_GAME_DEFINE.MUSIC_DIFFICULTY m_SelectDifficulty;

	// ------------------------------------------------------------
	// View うけとり用
	// ------------------------------------------------------------
	private bool	m_EndOpenAnimation;
	/// <summary>
	/// Both flags start false, so OPENING holds until EndOpenAnimation runs.
	/// </summary>
	private bool	m_EndCloseAnimation;


	// anim 終了
	private void EndOpenAnimation()
	{
		m_EndOpenAnimation = true;
	}
	private void EndCloseAnimation()
	{
		m_EndCloseAnimation = true;
	}


	public GameObject	GetACPrefab()	{	return m_ACPrefab;	}



	// ------------------------------------------------------------
	// State 制御
	// ------------------------------------------------------------
	protected override bool	IsEndOpenAnimation()	
	{
		if( !m_EndOpenAnimation )
			return false;
		return true;	
	}
	protected override void	BeginState_OPENING( int pre_state )		
	{
		m_View.OpeningAnimation();
	}

	protected override void	BeginState_READY( int pre_state )			
	{
		// 画面が始まったら、ＢＧＭ！
		int			music_id = MOB_OutGame_DifficultyOptionModel.GetSelectMusic();
		// Looks up the music by the model's static id to get its short audio id.
		MOB_UserDataMusic		   mus = OBMEREX_SingletonMonoBehaviour<MOB_UserData>.Instance.GetMusicList( music_id );
		OBMEREX_AudioManager.PlayMusic( mus.GetParam().short_audio_id );
	}

	protected override bool	IsEndCloseAnimation()	
	{
		if( !m_EndCloseAnimation )
			return false;
		return true;	
	}
	protected override void	BeginState_CLOSEING( int pre_state )	
	{
		m_View.ClosingAnimation();
	}


	// ------------------------------------------------------------
	// Button
	// ------------------------------------------------------------
	public void	OnButtonTitle()
	{
		Debug.Log( "OnButtonTitle()" );
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.TITLE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE );
	}

	public void	OnButtonBack()
	{
		Debug.Log( "OnButtonBack()" );
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.ENTRANCE, MOB_SceneManager.SCENE_ANIM_TYPE.NONE );
	}


	public void OnButtonToggle()
	{
		Debug.Log( "OnButtonToggle()" );
		m_View.ToggleAnimation_S();
	}


	/// <summary>
	/// Each difficulty button stores its value and starts the game at once; there is no separate
	/// confirm step.
	/// </summary>
	public void OnButtonDifficulty1()
	{
		m_SelectDifficulty = MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY;
		Debug.Log( "OnButtonDifficulty()" + m_SelectDifficulty.ToString() );
		OnButtonGo();
	}
	public void OnButtonDifficulty2()
	{
		m_SelectDifficulty = MOB_GAME_DEFINE.MUSIC_DIFFICULTY.NORMAL;
		Debug.Log( "OnButtonDifficulty()" + m_SelectDifficulty.ToString() );
		OnButtonGo();
	}
	public void OnButtonDifficulty3()
	{
		m_SelectDifficulty = MOB_GAME_DEFINE.MUSIC_DIFFICULTY.HARD;
		Debug.Log( "OnButtonDifficulty()" + m_SelectDifficulty.ToString() );
		OnButtonGo();
	}
	public void OnButtonDifficulty4()
	{
		m_SelectDifficulty = MOB_GAME_DEFINE.MUSIC_DIFFICULTY.VERY_HARD;
		Debug.Log( "OnButtonDifficulty()" + m_SelectDifficulty.ToString() );
		OnButtonGo();
	}

	public void	OnButtonGo()
	{
		int			music_id  = MOB_OutGame_DifficultyOptionModel.GetSelectMusic();
		// The player id is fixed at 0.
		int			player_id = 0;

		// 読み込み画面に遷移
		Debug.Log( "OnButtonGo()" + "music_id[" + music_id + "] : " + m_SelectDifficulty.ToString() + " : player_id[" + player_id + "]" );
		// The in-game parameters are set before the scene load is requested.
		MOB_InGameMain.SetInGameParam( music_id, m_SelectDifficulty, player_id );
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel( MOB_SceneManager.SCENE_ID.INGAME, MOB_SceneManager.SCENE_ANIM_TYPE.NONE );
	}
}
