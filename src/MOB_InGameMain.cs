/*
 * Drives one in-game session as a state machine. Start sets up the game from the static
 * parameters, and each frame the manager updates before the current state polls it. Setup end
 * leads to play, game end to a fade-out, and fade end to exit, self-destruction and a return to
 * the entrance scene.
 */
using UnityEngine;

/// <summary>
/// インゲーム.
/// </summary>
public class MOB_InGameMain : MonoBehaviour
{
	/// <summary>
	/// ステート.
	/// </summary>
	private enum State : int
	{
		Init = 0,		// 初期化.
		GameSetup,		// ゲームセットアップ.
		GamePlayable,	// ゲーム中.
		GameExit,		// ゲーム後始末.
	}

	[SerializeField] private GameObject m_loadingRoot;

	/// <summary>
	/// These are static so SetInGameParam can set them before this component exists; they are read
	/// once, when setup starts.
	/// </summary>
	private static int							s_musicId;			// 使用楽曲.
	private static MOB_GAME_DEFINE.MUSIC_DIFFICULTY	s_difficulty;		// 難易度.
	private static int							s_playerId;			// 選択プレイヤー.

	private State				m_state;
	private MOB_InGameManager	m_manager;
	[SerializeField] private float				m_gameFadeOutDuration = 2.0f;	// ゲーム開始フェードアウト時間.

	/// <summary>
	/// インゲーム開始に必要な情報をセットします.
	/// </summary>
	public static void SetInGameParam(int a_musicId, MOB_GAME_DEFINE.MUSIC_DIFFICULTY a_difficulty, int a_playerId)
	{
		s_musicId = a_musicId;
		s_difficulty = a_difficulty;
		s_playerId = a_playerId;
	}


	// ------------------------------------------------
	// Monobehaviour

	private void Awake()
	{
		// Keeps this object across scene loads until UpdateStateGameExit destroys it.
		DontDestroyOnLoad(this);

		MOB_MainSystem.Setup();

		m_manager = MOB_InGameManager.GetInstance();
	}

	// Use this for initialization
	private void Start()
	{
		// システムシーンからインゲームを始めるので画面を隠す.
		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.FadeIn();

		StartStateGameSetup();
	}
	
	// Update is called once per frame
	private void Update()
	{
		// マネージャ更新.
		m_manager.Update();
		
		// ゲーム本編の処理.
		switch (m_state)
		{
		// Init has no case, so in that state only the manager updates.
		case State.GameSetup:
			UpdateStateGameSetup();
			break;
		case State.GamePlayable:
			UpdateStateGamePlayable();
			break;
		case State.GameExit:
			UpdateStateGameExit();
			break;
		}
	}


	// ------------------------------------------------
	// Game

	/// <summary>
	/// ゲームセットアップ開始.
	/// </summary>
	private void StartStateGameSetup()
	{
		m_state = State.GameSetup;
		
		// ゲーム準備.
		m_manager.SetupGame(
			s_musicId,
			s_difficulty,
			s_playerId);
	}
	
	/// <summary>
	/// ゲームセットアップ中.
	/// </summary>
	private void UpdateStateGameSetup()
	{
		// ゲーム準備が終わったかどうか見る.
		if (m_manager.IsSetupEnd() == false)
		{
			return;
		}
		
		StartStateGamePlayable();
	}

	/// <summary>
	/// ゲーム開始.
	/// </summary>
	private void StartStateGamePlayable()
	{
		m_state = State.GamePlayable;

		m_loadingRoot.SetActive(false);
		
		m_manager.StartGame();
		// The system camera is off during play and is turned back on at exit.
		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.SetActiveSystemCamera(false);
	}
	
	/// <summary>
	/// ゲーム中.
	/// </summary>
	private void UpdateStateGamePlayable()
	{
		// ゲームが終わったか見る.
		if (m_manager.IsGameEnd() == false)
		{
			return;
		}
		
		StartStateGameExit();
	}
	
	/// <summary>
	/// ゲーム後処理.
	/// </summary>
	private void StartStateGameExit()
	{
		m_state = State.GameExit;

		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.SetActiveSystemCamera(true);
		// エントランスへ戻る演出.
		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.FadeOut(m_gameFadeOutDuration);
	}
	
	/// <summary>
	/// ゲーム終了.
	/// </summary>
	private void UpdateStateGameExit()
	{
		// Waits for the fade started in StartStateGameExit, which lasts m_gameFadeOutDuration.
		if (OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.IsEndFade() == false)
		{
			return;
		}

		m_manager.ExitGame();

		// Destroy takes effect after this frame's update, so the scene load and the state reset
		// below still run.
		Destroy(this.gameObject);
		
		// エントランスへ戻る.
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel(MOB_SceneManager.SCENE_ID.ENTRANCE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE);

		// Back in Init, any Update before destruction only updates the manager.
		m_state = State.Init;
	}
}
