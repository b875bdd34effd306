// Builds in code the Entrance (album list), DifficultyOption and HowTo scenes, their prefabs and the how-to pictures.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OutGameScenes
{
	const float TweenTime = 0.25f;
	const float PreviewLength = 10f;

	public static void Register()
	{
		List<string[]> songs = Build.Rows("MOB_List_Music");
		GameObject album = Engine.BuildAsset(AlbumButton);
		GameObject howTo = Engine.BuildAsset(HowToButton);
		GameObject model = Engine.BuildAsset(() =>
		{
			GameObject go = Build.Obj("Chara");
			Build.Anim(go, ("Skip", 1f));
			return go;
		});
		GameObject previews = Engine.BuildAsset(() => Previews(songs));
		GameObject guide = Engine.BuildAsset(() =>
		{
			GameObject go = Build.Obj("Guide", null, "UI");
			Build.Add<UISprite>(go);
			Tween<TweenColor>(go);
			return go;
		});
		int pages = Build.Rows("MOB_List_MessageHowToPlay").Count;
		for (int page = 1; page <= pages; page++)
		{
			string name = "UI_HowTo_Picture" + page.ToString("00");
			Engine.RegisterResource("OutGame/HowTo/Texture/" + name, Engine.BuildAsset(() => new Sprite { name = name }));
		}
		Engine.RegisterScene("Entrance", () => Entrance(album, howTo, model));
		Engine.RegisterScene("DifficultyOption", () => DifficultyOption(previews));
		Engine.RegisterScene("HowTo", () => HowTo(guide));
	}

	/// <summary>A tween that waits, disabled, until the view starts it.</summary>
	static T Tween<T>(GameObject go) where T : UITweener
	{
		return Build.Add<T>(go, ("duration", TweenTime), ("enabled", false));
	}

	/// <summary>The scene's root on the UI layer, with its UI camera as a child.</summary>
	static GameObject Root(string name)
	{
		GameObject root = Build.Obj(name, null, "UI");
		GameObject cam = Build.Obj(name + "Camera", root.transform);
		Build.Add<Camera>(cam);
		Build.Add<UICamera>(cam, ("eventReceiverMask", (LayerMask)LayerMask.GetMask("UI")));
		return root;
	}

	/// <summary>A button whose click calls the method on the target.</summary>
	static GameObject Button(string name, Transform parent, MonoBehaviour target, string method)
	{
		GameObject go = Build.Obj(name, parent);
		Build.Add<UIButton>(go).onClick.Add(new EventDelegate(target, method));
		return go;
	}

	/// <summary>A button that grows in with the screen's opening.</summary>
	static GameObject ScaledButton(string name, Transform parent, MonoBehaviour target, string method)
	{
		GameObject go = Button(name, parent, target, method);
		Tween<TweenScale>(go);
		return go;
	}

	/// <summary>The ticker balloon: a scale and an alpha tween, with the label below.</summary>
	static GameObject Locator(Transform parent)
	{
		GameObject go = Build.Obj("Locator", parent);
		Tween<TweenScale>(go);
		Tween<TweenAlpha>(go);
		Build.Add<UILabel>(Build.Obj("LocatorLabel", go.transform));
		return go;
	}

	/// <summary>A blank widget that fades in with the screen's opening.</summary>
	static GameObject Faded(string name, Transform parent)
	{
		GameObject go = Build.Obj(name, parent);
		Build.Add<UIWidget>(go);
		Tween<TweenAlpha>(go);
		return go;
	}

	static GameObject AlbumButton()
	{
		GameObject go = Build.Obj("ButtonAlbum", null, "UI");
		Build.Add<UIButton>(go);
		Build.Add<UISprite>(go);
		Tween<TweenScale>(go);
		return go;
	}

	static GameObject HowToButton()
	{
		GameObject go = Build.Obj("ButtonHowToPlay", null, "UI");
		Build.Add<UIButton>(go);
		Tween<TweenScale>(go);
		GameObject label = Build.Obj("Label", go.transform);
		Build.Add<UILabel>(label);
		Build.Add<MOB_LabelLocalizer>(label, ("__sheet_", MOB_ParamMessageManager.SHEET.PARAM_NAME), ("__key_", "_TXT_ParamName_HowToPlay"));
		return go;
	}

	/// <summary>The difficulty screen's extra audio controller: each song's short preview.</summary>
	static GameObject Previews(List<string[]> songs)
	{
		GameObject go = Build.Obj("PreviewAudioController");
		List<AudioItem> items = new List<AudioItem>();
		foreach (string[] song in songs)
		{
			AudioClip clip = new AudioClip { name = song[5], length = PreviewLength };
			items.Add(new AudioItem(song[5], clip));
		}
		Build.Add<AudioController>(go, ("audioItems", items.ToArray()));
		return go;
	}

	static void Entrance(GameObject album, GameObject howTo, GameObject model)
	{
		GameObject root = Root("Entrance");
		Transform r = root.transform;
		MOB_OutGame_EntranceView view = Build.Add<MOB_OutGame_EntranceView>(root);
		MOB_OutGame_EntranceController controller = Build.Add<MOB_OutGame_EntranceController>(root, ("m_View", view));
		GameObject area = Build.Obj("ScrollArea", r);
		GameObject grid = Build.Obj("Grid", area.transform);
		Build.Add<UIGrid>(grid);
		GameObject bar = Build.Obj("ScrollBar", area.transform);
		Build.Add<UIScrollBar>(bar);
		Tween<TweenAlpha>(bar);
		GameObject guides = Build.Obj("ScrollGuide", area.transform);
		UISprite left = Build.Add<UISprite>(Build.Obj("ScrollGuideL", guides.transform));
		Tween<TweenAlpha>(left.gameObject);
		UISprite right = Build.Add<UISprite>(Build.Obj("ScrollGuideR", guides.transform));
		Tween<TweenAlpha>(right.gameObject);
		GameObject holder = Build.Obj("ModelHolder", r);
		Build.Fill(view, ("m_Controller", controller), ("m_ButtonAlbumPrefab", album), ("m_ButtonHowToPlayPrefab", howTo),
			("m_ScrollViewGridTransform", grid.transform), ("m_model", model), ("m_Locator", Locator(r)),
			("m_Contents01_P", Faded("Contents01_P", r)), ("m_Contents02_M", Faded("Contents02_M", r)),
			("m_ScrollArea", area), ("m_ModelTransform", holder.transform), ("m_ScrollBar", bar),
			("m_ScrollGuideParent", guides), ("m_ScrollGuideL", left), ("m_ScrollGuideR", right));
		Button("ButtonTitle", r, controller, "OnButtonTitle");
	}

	static void DifficultyOption(GameObject previews)
	{
		GameObject root = Root("DifficultyOption");
		Transform r = root.transform;
		MOB_OutGame_DifficultyOptionView view = Build.Add<MOB_OutGame_DifficultyOptionView>(root);
		MOB_OutGame_DifficultyOptionController controller = Build.Add<MOB_OutGame_DifficultyOptionController>(root,
			("m_View", view), ("m_ACPrefab", previews));
		GameObject album = Build.Obj("Album", r);
		Tween<TweenScale>(album);
		GameObject artwork = Build.Obj("ArtWork", album.transform);
		Build.Add<UISprite>(artwork);
		UILabel info = Build.Add<UILabel>(Build.Obj("AlbumDataText", album.transform));
		GameObject toggle = ScaledButton("ButtonToggle", r, controller, "OnButtonToggle");
		GameObject toggleLabel = Build.Obj("ToggleLabel", toggle.transform);
		Build.Add<UILabel>(toggleLabel);
		Build.Add<MOB_LabelLocalizer>(toggleLabel, ("__sheet_", MOB_ParamMessageManager.SHEET.PARAM_NAME), ("__key_", "_TXT_ParamName_MusicInfomation"));
		GameObject difficulty = Build.Obj("Difficulty", r);
		for (int i = 1; i <= 4; i++)
		{
			ScaledButton("ButtonDifficulty" + i, difficulty.transform, controller, "OnButtonDifficulty" + i);
		}
		Build.Fill(view, ("m_Controller", controller), ("m_Locator", Locator(r)), ("m_ArtWork", artwork),
			("m_ButtonBack", ScaledButton("ButtonBack", r, controller, "OnButtonBack")), ("m_ButtonToggle", toggle),
			("m_Difficulty", difficulty), ("m_Contents01_D", Faded("Contents01_D", r)), ("m_Album", album), ("m_AlbumDataText", info));
		Button("ButtonTitle", r, controller, "OnButtonTitle");
	}

	static void HowTo(GameObject guide)
	{
		GameObject root = Root("HowTo");
		Transform r = root.transform;
		MOB_OutGame_HowToPlayView view = Build.Add<MOB_OutGame_HowToPlayView>(root);
		MOB_OutGame_HowToPlayController controller = Build.Add<MOB_OutGame_HowToPlayController>(root, ("m_View", view));
		GameObject title = Build.Obj("Contents01_H", r);
		Build.Add<UILabel>(title);
		Tween<TweenAlpha>(title);
		GameObject picture = Build.Obj("HowTo_P", r);
		Tween<TweenScale>(picture);
		Build.Add<UI2DSprite>(Build.Obj("HowToPicture", picture.transform));
		GameObject text = Build.Obj("HowTo_L", r);
		Build.Add<UILabel>(text);
		Build.Add<MOB_LabelLocalizer>(text, ("__sheet_", MOB_ParamMessageManager.SHEET.HOW_TO_PLAY), ("__key_", "_TXT_HowToPlay_001"));
		Tween<TweenAlpha>(text);
		Build.Fill(view, ("m_Controller", controller), ("m_PageGuide", Build.Obj("PageGuide", r).transform), ("m_GuidePrefab", guide),
			("m_Locator", Locator(r)), ("m_ButtonBack", ScaledButton("ButtonBack", r, controller, "OnButtonBack")),
			("m_Contents01_H", title), ("m_HowTo_P", picture), ("m_HowTo_L", text),
			("m_ButtonArrow_L", ScaledButton("ButtonArrow_L", r, controller, "OnButtonBackPage")),
			("m_ButtonArrow_R", ScaledButton("ButtonArrow_R", r, controller, "OnButtonNextPage")));
		Button("ButtonTitle", r, controller, "OnButtonTitle");
	}
}
