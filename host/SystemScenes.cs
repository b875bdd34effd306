// Builds in code the system prefab (System/MOB_MainSystem), the audio controller prefab, the popup and banner prefabs, and the Boot and Title scenes.
using System.Collections.Generic;
using UnityEngine;

public static class SystemScenes
{
	/// <summary>The sounds of the main audio controller: id, clip length (s), loop, priority. The stage scenes hold InGame_BGM and InGame_Goal.</summary>
	static readonly (string id, float length, bool loop, int priority)[] Sounds =
	{
		("OutGame_logo", 3f, false, 10),
		("OutGame_menu", 30f, true, 10),
		("OutGame_SE_Decide", 0.3f, false, 0),
		("OutGame_SE_Cancel", 0.3f, false, 0),
		("InGame_Hit", 0.2f, false, 0),
		("InGame_Hit_Hand", 0.2f, false, 0),
		("InGame_Goal_Finish", 1f, false, 0),
		("InGame_Result_70over", 2f, false, 0),
		("InGame_Result_70under", 2f, false, 0),
	};

	public static void Register()
	{
		GameObject audio = Engine.BuildAsset(AudioControllerPrefab);
		GameObject popup = Engine.BuildAsset(PopupPrefab);
		OBMEREX_AdBanner banner = Engine.BuildAsset(() => Build.Add<OBMEREX_AdBanner>(Build.Obj("AdBanner"), ("m_banner", OBMEREX_AdBanner.AdBannerType.AdMob)));
		Engine.RegisterResource("System/MOB_MainSystem", Engine.BuildAsset(() => MainSystem(audio, popup, banner)));
		Engine.RegisterScene("Boot", Boot);
		Engine.RegisterScene("Title", Title);
	}

	static LayerMask Mask(string layer)
	{
		return 1 << LayerMask.NameToLayer(layer);
	}

	/// <summary>Every system singleton, each on a child of the root, and the system camera with the fade and the popup parent.</summary>
	static GameObject MainSystem(GameObject audio, GameObject popup, OBMEREX_AdBanner banner)
	{
		GameObject root = Build.Obj("MOB_MainSystem", null, "System");
		GameObject cam = Build.Obj("SystemCamera", root.transform);
		Camera camera = Build.Add<Camera>(cam);
		UICamera uiCamera = Build.Add<UICamera>(cam, ("eventReceiverMask", Mask("System")));
		GameObject fade = Build.Obj("Fade", cam.transform);
		UISprite fadeSprite = Build.Add<UISprite>(fade, ("spriteName", "UI_Common_Fade"));
		fadeSprite.alpha = 0f;
		OBMEREX_UIFade uiFade = Build.Add<OBMEREX_UIFade>(fade, ("m_fade_sprite", fadeSprite));
		fade.SetActive(false);
		Transform popupParent = Build.Obj("PopupParent", cam.transform).transform;

		Build.Add<MOB_MainSystem>(root, ("m_Fade", uiFade), ("m_FadeTime", 0.5f), ("m_audioControllerPrefab", audio),
			("m_SystemCamera", camera), ("m_SystemUICamera", uiCamera));
		Build.Add<MOB_SceneManager>(Build.Obj("SceneManager", root.transform));
		Build.Add<MOB_UserData>(Build.Obj("UserData", root.transform));
		Build.Add<MOB_ParamManager>(Build.Obj("ParamManager", root.transform));
		Build.Add<MOB_ParamMessageManager>(Build.Obj("ParamMessageManager", root.transform));
		Build.Add<MOB_SocialManager>(Build.Obj("SocialManager", root.transform));
		Build.Add<MOB_InAppPurchaseManager>(Build.Obj("InAppPurchaseManager", root.transform));
		Build.Add<MOB_PopupManager>(Build.Obj("PopupManager", root.transform), ("PopupPrefab", popup), ("PopupParent", popupParent));
		Build.Add<OBMEREX_AdBannerManager>(Build.Obj("AdBannerManager", root.transform), ("m_bannerPrefab", banner));
		Build.Add<OBMEREX_ActivityIndicator>(Build.Obj("ActivityIndicator", root.transform));
		Build.Add<MOB_DebugMenu>(Build.Obj("DebugMenu", root.transform));
		return root;
	}

	/// <summary>The audio manager with its controller and the audio data asset it reads priorities from.</summary>
	static GameObject AudioControllerPrefab()
	{
		GameObject go = Build.Obj("AudioController");
		List<AudioItem> items = new List<AudioItem>();
		MOB_List_AudioData data = ScriptableObject.CreateInstance<MOB_List_AudioData>();
		data.list = new List<MOB_List_Audio>();
		foreach (var s in Sounds)
		{
			items.Add(Item(s.id, s.length, s.loop));
			data.list.Add(new MOB_List_Audio { audio_id = s.id, priority = s.priority });
		}
		// The stage scenes' controllers hold the game music, the difficulty screen's one the previews of MOB_List_Music.
		foreach (string id in new[] { "InGame_BGM", "InGame_Goal", "InGame_BGM_short01", "InGame_BGM_short02", "InGame_BGM_short03" })
		{
			data.list.Add(new MOB_List_Audio { audio_id = id, priority = 10 });
		}
		Build.Add<AudioController>(go, ("audioItems", items.ToArray()));
		Build.Add<MOB_AudioManager>(go, ("m_AudioData", data));
		return go;
	}

	/// <summary>An audio item of one blank clip.</summary>
	public static AudioItem Item(string id, float length, bool loop = false)
	{
		return new AudioItem(id, new AudioClip { name = id, length = length }) { Loop = loop };
	}

	/// <summary>The popup: dimmed background (TweenAlpha), window (TweenScale) with the message and the L, R and C buttons, all on the System layer.</summary>
	static GameObject PopupPrefab()
	{
		GameObject root = Build.Obj("Popup", null, "System");
		GameObject back = Build.Obj("PopupBack", root.transform);
		Build.Add<UISprite>(back, ("spriteName", "UI_Common_PopupBack"));
		Build.Add<TweenAlpha>(back, ("duration", 0.25f)).enabled = false;
		GameObject window = Build.Obj("PopupWindow", root.transform);
		Build.Add<TweenScale>(window, ("duration", 0.25f)).enabled = false;
		UILabel main = Build.Add<UILabel>(Build.Obj("PopupMessage", window.transform));
		Build.Add<MOB_PopupController>(root, ("m_main", main),
			("m_Button_L", Button("PopupButton_L", window.transform, "OutGame_SE_Decide")),
			("m_Button_R", Button("PopupButton_R", window.transform, "OutGame_SE_Cancel")),
			("m_Button_C", Button("PopupButton_C", window.transform, "OutGame_SE_Decide")));
		return root;
	}

	/// <summary>A button that plays the sound when clicked.</summary>
	public static UIButton Button(string name, Transform parent, string sound)
	{
		GameObject go = Build.Obj(name, parent);
		UIButton button = Build.Add<UIButton>(go);
		Build.Add<OBMEREX_UIPlaySound>(go, ("audioId", sound), ("trigger", OBMEREX_UIPlaySound.Trigger.OnClick));
		return button;
	}

	/// <summary>The logo: MOB_Boot and a child animation "Take 001".</summary>
	static void Boot()
	{
		GameObject root = Build.Obj("MOB_Boot");
		Build.Add<MOB_Boot>(root);
		GameObject logo = Build.Obj("Logo", root.transform);
		// MOB_Boot starts it (PlayQueued) and only then sets playAutomatically.
		Build.Anim(logo, ("Take 001", 3f)).playAutomatically = false;
	}

	/// <summary>The title: controller and view on one object, its UI camera, the four buttons with localized labels, a random sprite.</summary>
	static void Title()
	{
		GameObject root = Build.Obj("Title", null, "UI");
		MOB_OutGame_TitleView view = Build.Add<MOB_OutGame_TitleView>(root);
		MOB_OutGame_TitleController controller = Build.Add<MOB_OutGame_TitleController>(root, ("m_View", view));
		GameObject cam = Build.Obj("TitleCamera", root.transform);
		Build.Add<Camera>(cam);
		Build.Add<UICamera>(cam, ("eventReceiverMask", Mask("UI")));
		GameObject chara = Build.Obj("TitleChara", root.transform);
		Build.Add<UISprite>(chara);
		Build.Add<MOB_RandomSprite>(chara, ("SpriteName", new List<string> { "UI_Title_Chara00", "UI_Title_Chara01", "UI_Title_Chara02" }));
		TitleButton(root.transform, controller, "Button_Go", "OnButtonGo", "_TXT_SYS_Title_Start", true);
		TitleButton(root.transform, controller, "Button_StoreSync", "OnButtonStoreSync", "_TXT_SYS_Title_StoreSync", false);
		TitleButton(root.transform, controller, "Button_Achievement", "OnButtonAchievement", "_TXT_SYS_Title_Achievement", false);
		TitleButton(root.transform, controller, "Button_Leaderboard", "OnButtonLeaderboard", "_TXT_SYS_Title_Leaderboard", false);
	}

	static void TitleButton(Transform parent, MonoBehaviour target, string name, string method, string key, bool outlined)
	{
		UIButton button = Button(name, parent, "OutGame_SE_Decide");
		button.onClick.Add(new EventDelegate(target, method));
		GameObject text = Build.Obj(name + "_Label", button.transform);
		if (outlined)
		{
			Build.Add<OBMEREX_UILabel>(text, ("mCustomEffect", OBMEREX_UILabel.CustomEffect.Outline8));
		}
		else
		{
			Build.Add<UILabel>(text);
		}
		Build.Add<MOB_LabelLocalizer>(text, ("__sheet_", MOB_ParamMessageManager.SHEET.SYSTEM), ("__key_", key));
	}
}
