// Jobs 6-8 through the host (album list, difficulty, how to play), and the rules they rest on: locked songs, the ticker, the store's answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using SHEET = MOB_ParamMessageManager.SHEET;

/// <summary>
/// Each test boots its own GameRun and drives it with text commands, reading back what the host
/// reports through Shown and Engine.SceneObjects, with private game state read or set by
/// reflection. The helpers chain: Entrance boots and reaches the album list, Difficulty goes on
/// from there to one song, and Popup and Ticker read what the screen shows while advancing game
/// time.
/// </summary>
public class OutGameTests
{
	/// <summary>Boots, taps through the logo, starts from the title and waits until the album list is open.</summary>
	static GameRun Entrance()
	{
		GameRun run = GameRun.Start();
		// mouse taps past the logo and Button_Go leaves the title; each wait runs game time so the
		// transition can finish before the scene is checked.
		run.Do("wait 0.5");
		run.Do("mouse");
		run.Do("wait 3");
		run.Do("click Button_Go");
		run.Do("wait 3");
		Assert.Equal(new[] { "Entrance" }, run.Shown("scene"));
		return run;
	}

	/// <summary>From the album list, clicks the nth song and waits until its difficulty screen is open.</summary>
	static GameRun Difficulty(int nth)
	{
		GameRun run = Entrance();
		// Do returns the host's answer lines, the first being "clicked X" on success; the trailing
		// number picks the nth object of that name, counted from 1.
		Assert.Equal("clicked ButtonAlbum(Clone)", run.Do("click ButtonAlbum(Clone) " + nth)[0]);
		run.Do("wait 2");
		Assert.Equal(new[] { "DifficultyOption" }, run.Shown("scene"));
		return run;
	}

	/// <summary>Runs frames until the condition holds (true) or the time is out (false).</summary>
	static bool Until(Func<bool> condition, float seconds)
	{
		// One Engine.Step per 1/60 s, so 1 second gives 60 steps; the check after the loop lets a
		// condition that turns true on the last step still count.
		for (int i = 0; i < seconds * 60; i++)
		{
			if (condition())
			{
				return true;
			}
			Engine.Step();
		}
		return condition();
	}

	static GameObject Find(string name)
	{
		// When several active objects share the name, the last one in SceneObjects order is used;
		// with none, Last throws InvalidOperationException.
		return Engine.SceneObjects.Last(o => o.name == name && o.activeInHierarchy);
	}

	static string Msg(SHEET sheet, string key)
	{
		return MOB_ParamMessageManager.Instance.GetMessage(sheet, key);
	}

	/// <summary>The popup's text once it has opened (null when none), then closes it with its button.</summary>
	static string Popup(GameRun run)
	{
		run.Do("wait 1");
		// Null when no popup is shown; SingleOrDefault throws if two are.
		string text = run.Shown("popup").SingleOrDefault();
		if (text != null)
		{
			Assert.Equal("clicked PopupButton_C", run.Do("click PopupButton_C")[0]);
			run.Do("wait 1");
			// Checking the popup is gone keeps the next step of the test from clicking through it.
			Assert.Empty(run.Shown("popup"));
		}
		return text;
	}

	/// <summary>The successive texts of the label over that much game time (repeats folded).</summary>
	static List<string> Ticker(GameRun run, string label, float seconds)
	{
		List<string> seen = new List<string>();
		// The label is sampled every 0.1 s, so a text that lasts less than that can be missed;
		// repeats are folded, so A, A, B, B, A gives A, B, A.
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			string text = Find(label).GetComponent<UILabel>().text;
			if (seen.Count == 0 || seen[seen.Count - 1] != text)
			{
				seen.Add(text);
			}
			run.Do("wait 0.1");
		}
		return seen;
	}

	[Fact]
	public void AlbumListOffersTheSongsAndHowToTicksAndLeadsOn()
	{
		GameRun run = Entrance();
		List<MOB_UserDataMusic> songs = MOB_UserData.Instance.GetMusicList();
		Assert.Equal(MOB_ParamManager.Instance.GetMusic().Count, songs.Count);
		// The album sprites must appear in the same order as the song list.
		Assert.Equal(songs.Select(s => s.GetParam().icon_asset_id), run.Shown("sprite").Where(s => s.StartsWith("UI_Album")));
		Assert.Equal(songs.Count, run.Shown("button").Count(b => b == "ButtonAlbum(Clone)"));
		Assert.Equal("ButtonHowToPlay(Clone)", run.Shown("button").Last());
		Assert.Contains(Msg(SHEET.PARAM_NAME, "_TXT_ParamName_HowToPlay"), run.Shown("label"));
		Assert.Contains(Msg(SHEET.BALLOON, "_TXT_Balloon_Entrance_000"), run.Shown("label"));
		Assert.True(Find("Chara(Clone)").GetComponent<Animation>().IsPlaying("Skip"));
		Assert.Equal(new[] { "shown" }, run.Shown("ad"));
		Assert.Equal(Vector3.one, Find("ButtonAlbum(Clone)").transform.localScale);

		// The sold song: input is locked while the store works, it refuses, the error shows, the song stays locked.
		int sold = songs.FindIndex(s => s.IsStoreContent());
		Assert.False(songs[sold].IsUnlocked());
		Assert.Equal("clicked ButtonAlbum(Clone)", run.Do("click ButtonAlbum(Clone) " + (sold + 1))[0]);
		// A click answered with "locked" shows that input is blocked while the purchase is
		// running.
		Assert.StartsWith("locked", run.Do("click ButtonTitle")[0]);
		// Without a prior GoogleIAB.MarkBought, as the purchase test uses, the purchase ends in
		// this error popup.
		Assert.Equal(Msg(SHEET.SYSTEM, "_TXT_SYS_Pop_ErrorPurchase"), Popup(run));
		Assert.False(songs[sold].IsUnlocked());
		Assert.Equal(new[] { "Entrance" }, run.Shown("scene"));

		run.Do("click ButtonHowToPlay(Clone)");
		run.Do("wait 2");
		Assert.Equal(new[] { "HowTo" }, run.Shown("scene"));
		run.Do("click ButtonBack");
		run.Do("wait 2");
		Assert.Equal("clicked ButtonTitle", run.Do("click ButtonTitle")[0]);
		run.Do("wait 3");
		Assert.Equal(new[] { "Title" }, run.Shown("scene"));
		run.Do("click Button_Go");
		run.Do("wait 3");

		// A free song opens the difficulty screen for it.
		int free = songs.FindIndex(s => !s.IsStoreContent());
		Assert.Equal("clicked ButtonAlbum(Clone)", run.Do("click ButtonAlbum(Clone) " + (free + 1))[0]);
		run.Do("wait 2");
		Assert.Equal(new[] { "DifficultyOption" }, run.Shown("scene"));
		Assert.Equal(songs[free].GetParam().music_id, MOB_OutGame_DifficultyOptionModel.GetSelectMusic());
	}

	[Fact]
	public void DifficultyShowsTheSongTogglesPreviewsAndStartsEachDifficulty()
	{
		// Every difficulty gets a fresh boot, because the difficulty click loads InGame;
		// ButtonDifficulty d maps to MUSIC_DIFFICULTY d - 1.
		for (int d = 1; d <= 4; d++)
		{
			GameRun run = Difficulty(3);
			// The third album button is index 2 of the song list.
			MOB_List_Music song = MOB_UserData.Instance.GetMusicList()[2].GetParam();
			if (d == 1)
			{
				Assert.Contains(song.icon_asset_id, run.Shown("sprite"));
				Assert.Contains(Msg(SHEET.MUSIC_INFO, song.info_key), run.Shown("label"));
				Assert.Contains(Msg(SHEET.PARAM_NAME, "_TXT_ParamName_MusicInfomation"), run.Shown("label"));
				Assert.Contains(Msg(SHEET.BALLOON, "_TXT_Balloon_Difficulty_000"), run.Shown("label"));
				// Only the song's short preview is playing on this screen.
				Assert.Equal(new[] { song.short_audio_id }, run.Shown("sound"));
				// The first toggle switches to the artwork face and the second returns to the info
				// face, checked by the icon sprite and the heading label.
				run.Do("click ButtonToggle");
				run.Do("wait 1");
				Assert.DoesNotContain(song.icon_asset_id, run.Shown("sprite"));
				Assert.Contains(Msg(SHEET.PARAM_NAME, "_TXT_ParamName_MusicArtWork"), run.Shown("label"));
				run.Do("click ButtonToggle");
				run.Do("wait 1");
				Assert.Contains(song.icon_asset_id, run.Shown("sprite"));
				Assert.Contains(Msg(SHEET.PARAM_NAME, "_TXT_ParamName_MusicInfomation"), run.Shown("label"));
				Assert.Equal(Vector3.one, Find("Album").transform.localScale);
			}
			if (d == 2)
			{
				// A screen without a locator opens and closes all the same.
				MOB_OutGame_DifficultyOptionView view = UnityEngine.Object.FindObjectOfType<MOB_OutGame_DifficultyOptionView>();
				MOB_OutGame_DifficultyOptionController controller = UnityEngine.Object.FindObjectOfType<MOB_OutGame_DifficultyOptionController>();
				// With the locator removed and the end flag cleared, calling OpeningAnimation
				// directly must still set the flag.
				Build.Set(view, "m_Locator", null);
				Build.Set(controller, "m_EndOpenAnimation", false);
				view.OpeningAnimation();
				Assert.True((bool)Build.Get(controller, "m_EndOpenAnimation"));
				// Going back and reopening song 3 means the difficulty click below happens on a
				// newly opened screen.
				run.Do("click ButtonBack");
				run.Do("wait 2");
				Assert.Equal(new[] { "Entrance" }, run.Shown("scene"));
				run.Do("click ButtonAlbum(Clone) 3");
				run.Do("wait 2");
			}
			if (d == 3)
			{
				// A round trip through the title must also bring the difficulty screen back to a
				// working state.
				run.Do("click ButtonTitle");
				run.Do("wait 3");
				Assert.Equal(new[] { "Title" }, run.Shown("scene"));
				run.Do("click Button_Go");
				run.Do("wait 3");
				run.Do("click ButtonAlbum(Clone) 3");
				run.Do("wait 2");
			}
			Assert.Equal("clicked ButtonDifficulty" + d, run.Do("click ButtonDifficulty" + d)[0]);
			// The song and difficulty are stored in InGameMain's statics at the moment of the
			// click, before the InGame scene is loaded.
			Assert.Equal(song.music_id, typeof(MOB_InGameMain).GetField("s_musicId", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
			Assert.Equal((MOB_GAME_DEFINE.MUSIC_DIFFICULTY)(d - 1), typeof(MOB_InGameMain).GetField("s_difficulty", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
			// The InGame scene must be loaded within 60 steps.
			Assert.True(Until(() => Engine.LoadedScenes.Contains("InGame"), 1f));
		}
	}

	[Fact]
	public void HowToPlayTurnsItsPagesBothWaysWithGuideTitleTextAndPicture()
	{
		GameRun run = Entrance();
		run.Do("click ButtonHowToPlay(Clone)");
		run.Do("wait 2");
		Assert.Contains(Msg(SHEET.BALLOON, "_TXT_Balloon_HowTo_000"), run.Shown("label"));
		// The page count is the number of rows in the HOW_TO_PLAY sheet, and there must be one
		// guide dot per page.
		int pages = MOB_ParamMessageManager.Instance.GetMessageTable(SHEET.HOW_TO_PLAY).Count;
		Assert.Equal(pages, Engine.SceneObjects.Count(o => o.name.StartsWith("guide")));
		string title = Msg(SHEET.PARAM_NAME, "_TXT_ParamName_HowToPlay") + " " + Msg(SHEET.SYSTEM, "_TXT_SYSTEM_Page");
		Color tint = new Color(1f, 0.2901961f, 0.03529412f);
		// Page 1 at the start, left wraps to the last page, left again, right, and right wraps
		// back to 1; with 5 pages this visits 1, 5, 4, 5, 1.
		foreach (var (arrow, page) in new[] { ("", 1), ("ButtonArrow_L", pages), ("ButtonArrow_L", pages - 1), ("ButtonArrow_R", pages), ("ButtonArrow_R", 1) })
		{
			if (arrow != "")
			{
				Assert.Equal("clicked " + arrow, run.Do("click " + arrow)[0]);
				run.Do("wait 1");
			}
			Assert.Contains(title.Replace("[PAGE]", page.ToString()), run.Shown("label"));
			Assert.Contains(Msg(SHEET.HOW_TO_PLAY, "_TXT_HowToPlay_" + page.ToString("000")), run.Shown("label"));
			// Page 3 expects picture UI_HowTo_Picture03 and text key _TXT_HowToPlay_003.
			Assert.Equal("UI_HowTo_Picture" + page.ToString("00"), Find("HowToPicture").GetComponent<UI2DSprite>().sprite2D.name);
			for (int g = 1; g <= pages; g++)
			{
				Color c = Find("guide" + g.ToString("00")).GetComponent<UIWidget>().color;
				// Only the current page's dot carries the tint; every other dot stays white.
				Assert.True(Near(g == page ? tint : Color.white, c), "guide" + g + " on page " + page + ": " + c);
			}
		}
		run.Do("click ButtonBack");
		run.Do("wait 2");
		Assert.Equal(new[] { "Entrance" }, run.Shown("scene"));
		run.Do("click ButtonHowToPlay(Clone)");
		run.Do("wait 2");
		run.Do("click ButtonTitle");
		run.Do("wait 3");
		Assert.Equal(new[] { "Title" }, run.Shown("scene"));
	}

	static bool Near(Color a, Color b)
	{
		// The sum of the four channel differences must stay below 0.001, which absorbs float
		// rounding in the stored colours.
		return Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) + Math.Abs(a.a - b.a) < 1e-3f;
	}

	[Fact]
	public void SoldSongsAreLockedUntilTheStoreReportsThemBought()
	{
		GameRun run = Entrance();
		List<MOB_UserDataMusic> songs = MOB_UserData.Instance.GetMusicList();
		// A song is unlocked exactly when it is not sold at the store.
		Assert.All(songs, s => Assert.Equal(!s.IsStoreContent(), s.IsUnlocked()));
		Assert.True(new MOB_UserDataMusic(null, new MOB_List_Music { unlock_content_id = 99 }, null).IsUnlocked());

		// Paid for at the store: the purchase succeeds, the song unlocks and opens its difficulty screen.
		int sold = songs.FindIndex(s => s.IsStoreContent());
		// Marks as bought the one product whose unlock_content_id matches the song; Single throws
		// unless exactly one matches.
		GoogleIAB.MarkBought(MOB_InAppPurchaseManager.Instance.GetProductList().Single(p => p.unlock_content_id == songs[sold].GetParam().unlock_content_id).product_id);
		Assert.Equal("clicked ButtonAlbum(Clone)", run.Do("click ButtonAlbum(Clone) " + (sold + 1))[0]);
		Assert.Equal(Msg(SHEET.SYSTEM, "_TXT_SYS_Pop_Purchased"), Popup(run));
		Assert.True(songs[sold].IsUnlocked());
		// Once unlocked, the same button opens the difficulty screen instead of starting a
		// purchase.
		Assert.Equal("clicked ButtonAlbum(Clone)", run.Do("click ButtonAlbum(Clone) " + (sold + 1))[0]);
		run.Do("wait 2");
		Assert.Equal(new[] { "DifficultyOption" }, run.Shown("scene"));
		Assert.Equal(songs[sold].GetParam().music_id, MOB_OutGame_DifficultyOptionModel.GetSelectMusic());
	}

	[Fact]
	public void TickerRunsTheScenesBalloonKeysInOrderSkippingEmptyOnesAndScrollsToItsLimit()
	{
		GameRun run = Entrance();
		// The entrance keys run 000, 001, 002 and then start over at 000.
		string[] entrance = new[] { "000", "001", "002", "000" }.Select(k => Msg(SHEET.BALLOON, "_TXT_Balloon_Entrance_" + k)).ToArray();
		List<string> shown = Ticker(run, "LocatorLabel", 13f);
		// Comparing from the first appearance of key 000 means the test does not depend on where
		// in the cycle sampling began.
		Assert.Equal(entrance, shown.Skip(shown.IndexOf(entrance[0])).Take(4));

		// One key more than the table has (no text: skipped), and a window of 6 characters that scrolls.
		MOB_List_Balloon row = MOB_ParamManager.Instance.GetBalloon("HowTo");
		// The row is changed before HowTo opens, so that screen's ticker reads the edited values;
		// the third key has no text and is skipped, which is why the expected run goes first,
		// second, first.
		row.key_count = 3;
		row.limit = 6;
		run.Do("click ButtonHowToPlay(Clone)");
		run.Do("wait 1.5");
		string first = Msg(SHEET.BALLOON, "_TXT_Balloon_HowTo_000");
		string second = Msg(SHEET.BALLOON, "_TXT_Balloon_HowTo_001");
		List<string> seen = Ticker(run, "LocatorLabel", 32f);
		List<string> expected = new List<string>();
		foreach (string m in new[] { first, second, first })
		{
			// A 6-character window slides one character at a time: an 8-character message gives 3
			// windows, starting at 0, 1 and 2, and a message shorter than 6 gives none.
			for (int i = 0; i + 6 <= m.Length; i++)
			{
				expected.Add(m.Substring(i, 6));
			}
		}
		int start = seen.IndexOf(first.Substring(0, 6));
		Assert.Equal(expected, seen.Skip(start).Take(expected.Count));
	}

	[Fact]
	public void PurchaseManagerAnswersEachStoreEvent()
	{
		GameRun run = Entrance();
		MOB_InAppPurchaseManager shop = MOB_InAppPurchaseManager.Instance;
		// The test expects exactly one product in the list.
		MOB_InAppPurchaseManager.ProductData product = shop.GetProductList().Single();
		Assert.True(shop.IsReady() && shop.CanPayment() && product.valid && !product.unlocked);

		// With billing unsupported, payment is off but the shop still becomes ready, and a
		// purchase request shows the Android not-supported popup.
		Raise("billingNotSupportedEvent", "no billing");
		Assert.False(shop.CanPayment());
		run.Do("wait 0.5");
		Assert.True(shop.IsReady());
		shop.RequestPurchase(product.unlock_content_id);
		Assert.Equal(Msg(SHEET.SYSTEM, "_TXT_SYS_Pop_NotSupport_Android"), Popup(run));

		// Support coming back makes the shop not ready for half a second, then ready again with no
		// popup.
		Raise("billingSupportedEvent");
		Assert.True(shop.CanPayment());
		Assert.False(shop.IsReady());
		run.Do("wait 0.5");
		Assert.True(shop.IsReady());
		Assert.Null(Popup(run));

		// A failed inventory query leaves the shop ready but shows the product-info error.
		Raise("queryInventoryFailedEvent", "offline");
		Assert.True(shop.IsReady());
		Assert.Equal(Msg(SHEET.SYSTEM, "_TXT_SYS_Pop_ErrorProductInfo"), Popup(run));

		// A successful query that lists no SKU marks the product invalid; a second query that
		// lists the SKU and a purchase of it makes the product valid and unlocked.
		Raise("queryInventorySucceededEvent", new List<GooglePurchase>(), new List<GoogleSkuInfo>());
		Assert.False(product.valid);
		GooglePurchase bought = new GooglePurchase(product.product_id, "p");
		Raise("queryInventorySucceededEvent", new List<GooglePurchase> { bought }, new List<GoogleSkuInfo> { new GoogleSkuInfo(product.product_id) });
		Assert.True(product.valid && product.unlocked && shop.IsReady());
		Assert.Null(Popup(run));

		foreach (var (error, key) in new[] { ("User canceled.", null), ("Item Already Owned", "_TXT_SYS_Pop_AlreadyPurchased") })
		{
			// A user cancel shows no popup, while "Item Already Owned" shows the already-purchased
			// message.
			Raise("purchaseFailedEvent", error);
			Assert.Equal(key == null ? null : Msg(SHEET.SYSTEM, key), Popup(run));
		}
	}

	/// <summary>Raises a billing event to its subscribers, as the store does.</summary>
	static void Raise(string evt, params object[] args)
	{
		// Reads the private static field that backs the event; DynamicInvoke passes args to the
		// subscribers, so the args must match the event's parameter types.
		Delegate d = (Delegate)typeof(GoogleIABManager).GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		d.DynamicInvoke(args);
	}
}
