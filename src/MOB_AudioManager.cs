/*
 * Extends the shared audio manager with three additions: a per-game audio table lookup, menu music
 * control during scene loads, and an extra AudioController object that persists across scenes.
 * CreateAudioData first lets the base class build each audio object, then overlays the priority
 * and other per-id data that GetAudioData finds in the loaded table. The static methods take a
 * scene id and act only for particular scenes. They reach the instance by casting the singleton to
 * this type, so they rely on the registered singleton being this subclass. The entrance controller
 * is created when the difficulty scene loads and destroyed on the move into the in-game scene.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ゲームA用のAudioManager
/// </summary>
public class MOB_AudioManager : OBMEREX_AudioManager
{
	/// <summary>
	/// Fade time passed to StopMusic when the in-game scene loads.
	/// </summary>
	private const float FadeOutTime		=	1f;

	/// <summary>
	/// 音源データ
	/// </summary>
	private MOB_List_AudioData	m_data;

	/// <summary>
	/// 侵入率報告AudioController
	/// </summary>
	private AudioController m_entranceAC;

	#region extern method

	/// <summary>
	/// スクリプトインスタンス生成時処理
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
	}
		
	/// <summary>
	/// 開始時処理
	/// </summary>
	protected override void Start()
	{	
		base.Start();
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 音源データ取得
	/// </summary>
	/// <param name="_audioId">音源ID</param>
	/// <returns>対象音源データ_audioId</returns>
	public MOB_List_Audio GetAudioData( string _audioId )
	{
		// The table is fetched again on every call and cached in m_data; a null table makes every
		// lookup return null.
		m_data = GetAudioData<MOB_List_AudioData>();
		if (m_data == null)	{ return null; }
		
		// Takes the first entry whose audio_id matches exactly, so if ids repeat, later entries
		// are never reached.
		MOB_List_Audio	_retData = m_data.list.FirstOrDefault( c => c.audio_id == _audioId );
		if (_retData == null)
		{
			Debug.LogWarning("Not find param : id = "+_audioId);
		}
		
		return _retData;
	}

	#endregion

	#region local method

	/// <summary>
	/// 読み込んだ音源データからパラメータをロードし、音源データインスタンスを生成
	/// </summary>
	/// <returns>生成された音源データインスタンス</returns>
	protected override OBMEREX_AudioObject CreateAudioData( string _id )
	{
		//基底実装クラスでパラメータをロードしてオブジェクトを作成
		OBMEREX_AudioObject _audio = base.CreateAudioData(_id);
		if(_audio == null)	return null;

		// A missing table entry leaves the base object unchanged, apart from the warning logged by
		// GetAudioData.
		MOB_List_Audio	_audioData	= GetAudioData(_id);
	
		if (_audioData != null)
		{
			//固有データをセット
			_audio.SetData(_audioData);
			_audio.priority	=	_audioData.priority;

			// This is a substring match, so any id that contains this text, such as one with a
			// suffix, also unloads its clip when stopped.
			if( _id.Contains("InGame_BGM_short") )
			{
				_audio.unloadAudioOnStop = true;
			}
		}
	
		return	_audio;
	}
	#endregion

	#region static method

	public static void PlayMenuBGMInLoadScene( MOB_SceneManager.SCENE_ID _sceneId )
	{
		//ロードシーン　インゲーム以外の場合
		if(_sceneId != MOB_SceneManager.SCENE_ID.INGAME)
		{
			// The check stops the menu track from restarting when several non-in-game scenes load
			// one after another.
			if( !IsPlaying("OutGame_menu") )
			{
				PlayMusic("OutGame_menu");
			}
		}
	}

	public static void StopMenuBGMInLoadScene( MOB_SceneManager.SCENE_ID _sceneId )
	{
		//ロードシーン　インゲームの場合
		if(_sceneId == MOB_SceneManager.SCENE_ID.INGAME)
		{
			StopMusic(FadeOutTime);
		}
	}

	#endregion

	#region entrance audio controller method

	public static void LoadEntranceAudioController( MOB_SceneManager.SCENE_ID _sceneId, MOB_OutGameBaseController _outGameController )
	{
		//_sceneId　遊び方説明を開くときのみ
		if( _sceneId != MOB_SceneManager.SCENE_ID.DIFFICULTY )
		{
			return;
		}

		// An explicit cast, which throws if the registered singleton is not this subclass.
		MOB_AudioManager	_self = (MOB_AudioManager)OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>.Instance;
		
		// A controller of another type becomes null here, and _LoadAudioController then
		// dereferences it unless an entrance controller already exists.
		MOB_OutGame_DifficultyOptionController	_optionController = _outGameController as MOB_OutGame_DifficultyOptionController;
		_self._LoadAudioController( _optionController );
	}

	public static void DestroyEntranceAudioController( MOB_SceneManager.SCENE_ID _sceneId )
	{
		//_sceneId　インゲーム遷移のときのみ
		if( _sceneId != MOB_SceneManager.SCENE_ID.INGAME )
		{
			return;
		}
		
		MOB_AudioManager	_self = (MOB_AudioManager)OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>.Instance;

		_self._DestroyEntranceAudioController();
	}

	private void _LoadAudioController( MOB_OutGame_DifficultyOptionController _controller )
	{
		// Only one entrance controller exists at a time; repeated loads of the difficulty scene
		// reuse it.
		if( m_entranceAC != null )
		{
			return;
		}

		GameObject	_go = Instantiate( _controller.GetACPrefab() ) as GameObject;
		// Kept across scene loads so it survives until DestroyEntranceAudioController runs on the
		// in-game transition.
		DontDestroyOnLoad( _go );
		m_entranceAC = _go.GetComponent<AudioController>();
	}

	private void _DestroyEntranceAudioController()
	{
		if( m_entranceAC == null )
		{
			return;
		}

		Destroy( m_entranceAC.gameObject );
		// Cleared so that a later difficulty-scene load creates a fresh controller.
		m_entranceAC = null;
	}

	#endregion
}
