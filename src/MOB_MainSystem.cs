/*
 * Runs the persistent system object: Setup instantiates it from Resources when no instance exists,
 * and Initialize gives it a black screen fade and an audio manager that starts at zero volume.
 * Other code uses thin public wrappers over private helpers: FadeOut, FadeIn and IsEndFade for
 * screen transitions, InputEnable to block NGUI input, GetLanguage for the display language, and
 * SetActiveSystemCamera. Input blocking keeps shared state in m_cameraMask. A disable call saves
 * each camera's event mask and then zeroes it, so a later enable call restores only what a disable
 * call saved. A debug panel drives the fades, the loading icon, a language override and the system
 * cameras.
 */
using UnityEngine;
using System.Collections.Generic;

public class MOB_MainSystem : OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>
{
	/*
	 * inspector var
	 */
	[SerializeField] private OBMEREX_UIFade m_Fade;
	/// <summary>
	/// Default fade duration, used by Initialize and by the parameterless FadeOut and FadeIn;
	/// GetFadeTime returns it.
	/// </summary>
	[SerializeField] private float	m_FadeTime;

	/// <summary>
	/// Instantiated by Initialize only when no audio manager instance exists yet.
	/// </summary>
	[SerializeField] private GameObject	m_audioControllerPrefab;

	/// <summary>
	/// This camera and the UI camera below are switched on and off together by
	/// _SetActiveSystemCamera, which does not check them for null, so both must be assigned.
	/// </summary>
	[SerializeField] private Camera		m_SystemCamera;
	[SerializeField] private UICamera	m_SystemUICamera;

	/*
	 * member var
	 */
	private bool					m_DebugBoot = true;
	
	/// <summary>
	/// Original eventReceiverMask of each blocked camera. An entry lives from the first disable
	/// call until the matching enable call, or until ClearCameraMask drops it after the camera is
	/// destroyed.
	/// </summary>
	private Dictionary<UICamera, LayerMask> m_cameraMask = new Dictionary<UICamera, LayerMask>();

	private SystemLanguage			m_DebugLang = SystemLanguage.Japanese;//最初だけくりっく
	/// <summary>
	/// When true, GetLanguage returns m_DebugLang instead of the device language. The debug panel
	/// switches it.
	/// </summary>
	private bool					m_DebugLangEnable = false;

	//---------------------------------------------------.
	public static void Setup()
	{
		// Returns early when the system already exists, so the frame-rate setting below runs only
		// on the call that creates it.
		if(OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance)
			return;

		if(!OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance)
			Instantiate(Resources.Load("System/MOB_MainSystem", typeof(GameObject)));

		if (Application.platform == RuntimePlatform.Android) {
			// Android targets 48 fps; every other platform targets 60.
			Application.targetFrameRate = 48;
		} else {
			Application.targetFrameRate = 60;
		}
	}

	//---------------------------------------------------.
	public void InputEnable(bool enabled)
	{
		_InputEnable(enabled);
	}

	//---------------------------------------------------.
	public SystemLanguage GetLanguage()
	{
		return _GetLanguage();
	}

	//---------------------------------------------------.
	public void SetActiveSystemCamera(bool flag)
	{
		_SetActiveSystemCamera(flag);
	}

	//---------------------------------------------------.
	public bool IsDebugBoot()
	{
		return m_DebugBoot;
	}

	//---------------------------------------------------.
	public void FadeOut()
	{
		// Passes m_FadeTime explicitly because FadeOut(float) stores its time on the fade object.
		// After a 2-second debug fade, the stored time would otherwise stay at 2.
		this.FadeOut(m_FadeTime);
	}

	//---------------------------------------------------.
	public void FadeOut(float time)
	{
		m_Fade.SetFadeTime(time);
		m_Fade.FadeOut();
	}

	//---------------------------------------------------.
	public void FadeIn()
	{
		this.FadeIn(m_FadeTime);
	}
	
	//---------------------------------------------------.
	public void FadeIn(float time)
	{
		m_Fade.SetFadeTime(time);
		m_Fade.FadeIn();
	}

	//---------------------------------------------------.
	public float GetFadeTime()
	{
		return m_FadeTime;
	}

	//---------------------------------------------------.
	public bool IsEndFade()
	{
		// MOB_SceneManager._Load polls this every frame to wait for a fade to finish.
		return m_Fade.IsEndFade();
	}


	//-----------------------------------------------------------.
	protected override void Initialize()
	{
		// Presets a black color and the default time before any scene asks for a fade.
		m_Fade.SetFadeColor(new Color(0, 0, 0));
		m_Fade.SetFadeTime(m_FadeTime);

		//システムでサウンドマネージャを作る
		if(!OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>.Instance) {
			Instantiate(m_audioControllerPrefab);//Resuorces にフォルダ作ってSystemPrefabを入れとく
			//開始時無音
			if(OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>.Instance) {
				// Startup is silent because the new audio manager is flagged to play at zero
				// volume. The flag is set only if the instance can be reached right after
				// Instantiate.
				OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>.Instance.PlayWithZeroVolume = true;
			}
		}
		
		//起動デバッグ
		if(Application.loadedLevelName == "Boot") {
			// Starting from the scene named Boot clears the flag. Starting from any other scene
			// leaves IsDebugBoot returning true.
			m_DebugBoot = false;
		}
	}

	//---------------------------------------------------.
	private void _InputEnable(bool enabled)
	{
		// Searches for every UICamera on each call, so cameras created since the last call are
		// included.
		var uicameras = FindObjectsOfType(typeof(UICamera)) as UICamera[];
		
		// 入力の無効処理
		if(!enabled) {
			
			for(int i = 0; i < uicameras.Length; ++i) {
				
				// Unity's overloaded bool test skips destroyed cameras.
				if(!uicameras[i]) {
					continue;
				}
				
				if(uicameras[i].gameObject.layer == LayerMask.NameToLayer("System")) {
					continue;//システムUIはさわらない
				}
				
				OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.StoreCameraMask(uicameras[i], false);
			}
		}
		// 入力の有効処理
		else if(enabled) {
			for(int i = 0; i < uicameras.Length; ++i) {
				
				if(!uicameras[i]) {
					continue;
				}

				// Unlike the disable loop, this loop includes System-layer cameras. They have no
				// stored entry, so StoreCameraMask either finds an empty dictionary or throws
				// inside its try and swallows the error. Either way their masks stay untouched.
				OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.StoreCameraMask(uicameras[i], true);
			}
			
			// Then drops entries for cameras destroyed while input was off, since their masks can
			// no longer be restored.
			OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.ClearCameraMask();
		}
	}

	//---------------------------------------------------.
	private void StoreCameraMask(UICamera camera, bool enabled)
	{
		// The empty catch below swallows any exception from the lookup or the assignment, leaving
		// that camera as it was when the error occurred.
		try {
			if(enabled) {
				// An empty dictionary means nothing to restore. If entries exist but this camera
				// was never stored, the indexer throws KeyNotFoundException and the catch swallows
				// it.
				if(m_cameraMask.Count > 0) {
					var mask = m_cameraMask[camera];
					camera.eventReceiverMask = mask;
					m_cameraMask.Remove(camera);
				}
			}
			else {
				// Saving only when the key is absent keeps the first, real mask. Example: mask
				// Everything is saved on the first disable call; a second call finds the key and
				// keeps Everything; the mask is 0 after both.
				bool finded = m_cameraMask.ContainsKey(camera);
				if(!finded) {
					m_cameraMask.Add(camera, camera.eventReceiverMask);
				}
				// Mask 0 matches no layer, so the camera delivers no events.
				camera.eventReceiverMask = 0;
			}
		}
		catch(System.Exception) { }
	}
	
	//---------------------------------------------------.
	private void ClearCameraMask()
	{
		if(m_cameraMask != null) {
			// Destroyed cameras can't be removed while enumerating Keys, so they are gathered into
			// a list first and removed afterwards.
			var staleKeys = new List<UICamera>();
			var keys = m_cameraMask.Keys;
			foreach(var c in keys) {
				// A destroyed UnityEngine.Object compares as null even though the dictionary still
				// holds the key reference.
				if(!c) {
					staleKeys.Add(c);
				}
			}
			
			foreach(var m in staleKeys) {
				m_cameraMask.Remove(m);
			}
		}
	}

	//---------------------------------------------------.
	private SystemLanguage _GetLanguage()
	{
		if(m_DebugLangEnable) {
			return m_DebugLang;
		}
		else {
			SystemLanguage language = GetApplicationSystemLanguage();//テスト時変更
			
			// Only Japanese passes through; any other language, including Unknown, becomes
			// English. For example, a French device gets English.
			if(language == SystemLanguage.Japanese) {
				return language;
			}
			else {
				return SystemLanguage.English;
			}
		}
	}

	//---------------------------------------------------.
	private void SetDebugLanguage(SystemLanguage lang)
	{
		// Setting a language also turns the override on and refreshes the labels at once.
		m_DebugLang = lang;
		m_DebugLangEnable = true;
		if(m_DebugLangEnable) {
			this.UpdateLocalize();
		}
	}

	//---------------------------------------------------.
	private void ToggleDebugLanguage()
	{
		// Flips between the override and the device language, then refreshes the labels so the
		// change shows at once.
		m_DebugLangEnable = !m_DebugLangEnable;
		this.UpdateLocalize();
	}
	
	//---------------------------------------------------.
	private void UpdateLocalize()
	{
		// Sends the UpdateText message by name to each MOB_LabelLocalizer found in the scene.
		var localizes = FindObjectsOfType<MOB_LabelLocalizer>();
		foreach(var l in localizes) {
			l.SendMessage("UpdateText");
		}
	}

	//---------------------------------------------------.
	private static SystemLanguage GetApplicationSystemLanguage()
	{
		// AndroidJavaClass needs the Android runtime; other platforms ask Unity for the language.
		if(Application.platform != RuntimePlatform.Android) {
			return Application.systemLanguage;
		}
		// Android path: reads the JVM default Locale and asks for its language name spelled in
		// English (Locale.US), so the name can be matched to SystemLanguage member names. For
		// example, a Japanese locale yields "Japanese".
		var loc = new AndroidJavaClass ("java/util/Locale"); 
		var local = loc.CallStatic<AndroidJavaObject>("getDefault"); 
		var us = loc.GetStatic<AndroidJavaObject>("US"); 
		string lang = local.Call<string>("getDisplayLanguage", new object[]{us});
		SystemLanguage result;
		// Enum.Parse throws for a name that matches no SystemLanguage member. The catch turns that
		// into Unknown, which _GetLanguage maps to English.
		try	{ result = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage),lang); } 
		catch { result = SystemLanguage.Unknown; }
		
		return result;
	}

	//---------------------------------------------------.
	private void _SetActiveSystemCamera(bool flag)
	{
		m_SystemCamera.enabled	 = flag;
		m_SystemUICamera.enabled = flag;
	}
	
	//-----------------------------------------------------------.
	protected override void OnDebugGUI()
	{
		// Pixel height for the debug rows below. The two camera buttons use the default height.
		int sHeight = 64;
		GUILayout.Box(string.Empty, GUILayout.Height(sHeight));

		// フェード
		GUILayout.BeginHorizontal();
		GUILayout.Box("Fade", GUILayout.Height(sHeight));
		if(GUILayout.Button("OUT", GUILayout.Height(sHeight))) {
			// Debug fades use a fixed 2 seconds, which also stays stored on the fade object until
			// the next fade call sets a time.
			this.FadeOut(2.0f);
		}	
		if(GUILayout.Button("IN", GUILayout.Height(sHeight))) {
			this.FadeIn(2.0f);
		}
		GUILayout.EndHorizontal();
		
		//OBMEREX_ActivityIndicatorの表示OnOff
		if(GUILayout.Button("LOADING ICON ON", GUILayout.Height(sHeight))) {
			// Calls the shared activity indicator singleton, which must already exist.
			OBMEREX_SingletonMonoBehaviour<OBMEREX_ActivityIndicator>.Instance.SetEnable(true);
		}
		
		if(GUILayout.Button("LOADING ICON OFF", GUILayout.Height(sHeight))) {
			OBMEREX_SingletonMonoBehaviour<OBMEREX_ActivityIndicator>.Instance.SetEnable(false);
		}
		

		//DebugLanguage
		if(GUILayout.Button("DebugLanguageToggle[" + m_DebugLangEnable + "]", GUILayout.Height(sHeight))) {
			this.ToggleDebugLanguage();
		}
		if(GUILayout.Button("DebugLanguageChage[" + m_DebugLang.ToString() + "]", GUILayout.Height(sHeight))) {
			// Swaps only between Japanese and English, and SetDebugLanguage also turns the
			// override on.
			if(m_DebugLang == SystemLanguage.Japanese) {
				this.SetDebugLanguage(SystemLanguage.English);
			}
			else {
				this.SetDebugLanguage(SystemLanguage.Japanese);
			}
		}
		
		//System Camera 操作
		if(GUILayout.Button("SystemCameraON")) {
			this.SetActiveSystemCamera(true);
		}
		
		if(GUILayout.Button("SystemCameraOFF")) {
			this.SetActiveSystemCamera(false);
		}

	}
}
