/*
 * Loads scenes by SCENE_ID through a coroutine that sequences input blocking, fades, controller
 * close and open, audio, ads and memory cleanup. LoadLevel looks the id up in the table built by
 * Initialize and restarts _Load, so a new request replaces one in progress. A controller passed to
 * Notify_LoadOutGame before a load reaches its open step is opened by that load and kept as the
 * previous controller; the next load closes it before switching scenes. MOB_MainSystem supplies
 * the fade and the input blocking, and the ad banner and audio managers are called at fixed points
 * in the sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MOB_SceneManager : OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>
{
	public enum SCENE_ID {
		TITLE			= 0,
		ENTRANCE		= 1,
		DIFFICULTY		= 2,
		INGAME			= 3,
		HOWTOPLAY		= 4,
	}

	public enum SCENE_ANIM_TYPE {
		NONE			= 0,
		FADE			= 1,
	}

	private enum SCENE_LOAD_TYPE {
		NORMAL			= 0,
		ADDITIVE		= 1,
	}

	/// <summary>
	/// Table row mapping a SCENE_ID to its Unity scene name. LoadLevel rewrites m_AnimType on each
	/// call, so it holds the type of the latest request for that scene.
	/// </summary>
	private class SceneParam {
		public SCENE_ID			m_ID;
		public string			m_Name;
		public SCENE_LOAD_TYPE	m_LoadType;
		public SCENE_ANIM_TYPE	m_AnimType;

		public SceneParam(SCENE_ID id, string name, SCENE_LOAD_TYPE loadType) {
			m_ID		= id;
			m_Name		= name;
			m_LoadType	= loadType;
		}
	}

	private List<SceneParam>			m_SceneParams;
	/// <summary>
	/// Set by Notify_LoadOutGame and consumed by _Load, which moves it to mp_PreController after
	/// opening it.
	/// </summary>
	private MOB_OutGameBaseController	mp_NewController;
	/// <summary>
	/// The controller currently shown; the next load closes it.
	/// </summary>
	private MOB_OutGameBaseController	mp_PreController;
	private SceneParam					mp_PreSceneParam;
	
	//----------------------------------------------------------.
	public void LoadLevel(SCENE_ID scene_id, SCENE_ANIM_TYPE animType = SCENE_ANIM_TYPE.FADE)
	{
		SceneParam param	 = this.GetSceneParam(scene_id);
		// The type is written onto the shared table row, so the debug panel shows the type last
		// used for that scene.
		param.m_AnimType	 = animType;

		if(param == null) {
			Debug.Log("SceneParam null . scene_id = " + scene_id.ToString());
			return;
		}
		
		// Started by name, so StopCoroutine("_Load") cancels a load that is still running before
		// the new one starts.
		StopCoroutine("_Load");
		StartCoroutine("_Load", param);
	}

	//----------------------------------------------------------.
	public void Notify_LoadOutGame(MOB_OutGameBaseController controller)
	{
		mp_NewController = controller;
	}

	//----------------------------------------------------------.
	protected override void Initialize()
	{
		m_SceneParams	 = new List<SceneParam>();
		m_SceneParams.Add(new SceneParam(SCENE_ID.TITLE		  , "Title"		  , SCENE_LOAD_TYPE.NORMAL));
		m_SceneParams.Add(new SceneParam(SCENE_ID.ENTRANCE	  , "Entrance"	  , SCENE_LOAD_TYPE.NORMAL));
		m_SceneParams.Add(new SceneParam(SCENE_ID.DIFFICULTY  , "DifficultyOption"	  , SCENE_LOAD_TYPE.NORMAL));
		m_SceneParams.Add(new SceneParam(SCENE_ID.INGAME	  , "InGame"	  , SCENE_LOAD_TYPE.NORMAL));
		m_SceneParams.Add(new SceneParam(SCENE_ID.HOWTOPLAY	  , "HowTo"	  , SCENE_LOAD_TYPE.NORMAL));
	}

	//----------------------------------------------------------.
	private SceneParam GetSceneParam(SCENE_ID scene_id)
	{
		// Find returns null for an id with no entry.
		return m_SceneParams.Find((c) => c.m_ID == scene_id);
	}
	
	//----------------------------------------------------------.
	private IEnumerator _Load(SceneParam _param)
	{
		//インタラクション止める
		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.InputEnable(false);
		
		//フェードアウト
		SCENE_ANIM_TYPE anim_type = _param.m_AnimType;
		// The fade-out starts before the previous controller closes, so the close animation runs
		// while the screen darkens; the fade's end is awaited further down.
		if(anim_type == SCENE_ANIM_TYPE.FADE) {
			OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.FadeOut();
		}

		//プレのやつ
		if(mp_PreController != null) {

			//音鳴らす
			MOB_AudioManager.StopMenuBGMInLoadScene(_param.m_ID);

			//アトリビュートコード走らせる
			mp_PreController.Close();
			// Waits one frame at a time until the previous controller's close animation ends.
			while(mp_PreController.IsCloseAnimating()) {
				yield return null;
			}
			mp_PreController = null;
		}

		//広告の非表示
		this.HideAdMob(_param.m_ID);

		//フェードアウト終わるまで待つ
		if(anim_type == SCENE_ANIM_TYPE.FADE) {
			// Loading starts only once the screen is fully faded, so the switch is hidden.
			while(!OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.IsEndFade()) {
				yield return null;
			}
		}

		//シーン読み込み
		AsyncOperation async_base = Application.LoadLevelAsync(_param.m_Name);
		// Yielding the AsyncOperation resumes the coroutine once the new scene has loaded.
		yield return async_base;

		//音鳴らす
		MOB_AudioManager.DestroyEntranceAudioController(_param.m_ID);

		//メモリー解放
		this.ClearMemory();

		//マルチタッチの禁止
		this.DontAllowMultiTouch();

		//音鳴らす
		MOB_AudioManager.PlayMenuBGMInLoadScene(_param.m_ID);

		//一番最初と、この画面だけ広告を表示
		if(_param.m_ID == SCENE_ID.TITLE || _param.m_ID == SCENE_ID.ENTRANCE) {
			// Title and Entrance get a banner, and the load waits until it exists before opening
			// the new controller.
			OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.CreateBanner();
			while(!OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.IsCreateBanner()) {
				yield return null;
			}
		}


		//オープナーを作ったら吸う
		if(mp_NewController != null) {
			
			//音鳴らす
			MOB_AudioManager.LoadEntranceAudioController(_param.m_ID, mp_NewController);

			// Open is awaited through IsReady before the controller becomes the previous one and
			// ads are shown.
			mp_NewController.Open();
			while(!mp_NewController.IsReady()) {
				yield return null;
			}
			// The opened controller becomes the one the next load closes, and the slot is cleared
			// for the next Notify_LoadOutGame.
			mp_PreController = mp_NewController;
			mp_NewController = null;

			// Runs only when a new controller was registered, so a Title or Entrance load without
			// one gets a banner created but not shown here.
			this.ShowAdMob(_param.m_ID);
		}
		
		//フェードイン
		if(anim_type == SCENE_ANIM_TYPE.FADE) {
			// The fade-in starts after the new controller is ready, and input stays blocked until
			// the fade finishes.
			OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.FadeIn();
			while(!OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.IsEndFade()) {
				yield return null;
			}
		}
		
		mp_PreSceneParam = _param;

		//インタラクション再開
		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.InputEnable(true);
	}

	//----------------------------------------------------------.
	private void DontAllowMultiTouch()
	{
		// Runs after the load, so cameras from the new scene are included.
		var cameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
		foreach(var camera in cameras) {
			camera.allowMultiTouch = false;
		}
	}

	//----------------------------------------------------------.
	private SCENE_ANIM_TYPE GetNextAnimationType(SceneParam _param)
	{
		SCENE_ANIM_TYPE next = SCENE_ANIM_TYPE.NONE;
		if(mp_PreSceneParam != null && mp_PreSceneParam.m_AnimType == SCENE_ANIM_TYPE.NONE) {
			next = SCENE_ANIM_TYPE.NONE;
		}
		else {
			next = _param.m_AnimType;
		}
		
		return next;
	}

	//----------------------------------------------------------.
	private void ClearMemory()
	{
		// Collects first so that objects from the old scene are released, then unloads assets no
		// longer referenced.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	//----------------------------------------------------------.
	private void ShowAdMob(SCENE_ID scene_id)
	{
		if(scene_id == SCENE_ID.TITLE || scene_id == SCENE_ID.ENTRANCE) {
			OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.Show();
		}
	}

	//----------------------------------------------------------.
	private void HideAdMob(SCENE_ID scene_id)
	{
		// Only INGAME hides and destroys the banner; every other scene leaves it as is.
		if(scene_id == SCENE_ID.INGAME) {
			OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.Hide();
			OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.DestroyBanner();
		}
	}

	//-----------------------------------------------------------.
	protected override void OnDebugGUI()
	{
		//debugSceneLoad
		int sHeight = 64;
		GUILayout.Box(string.Empty, GUILayout.Height(sHeight));
		
		foreach(var p in m_SceneParams) {
			GUILayout.BeginHorizontal();
			// One row per table entry. LOAD always fades, whatever type the row shows.
			GUILayout.Box(p.m_Name + ":" + p.m_AnimType, GUILayout.Height(sHeight));
			if(GUILayout.Button("LOAD", GUILayout.Height(sHeight))) {
				this.LoadLevel(p.m_ID, MOB_SceneManager.SCENE_ANIM_TYPE.FADE);
			}
			GUILayout.EndHorizontal();
		}
	}
}
