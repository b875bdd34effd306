// Jobs 1-5, 11-17 and 20 through the host, and the rules they rest on: save data, parameter tables, messages, state machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class SystemTests
{
	/// <summary>
	/// Collects every line the game sends to Engine.Output once a test points it here. Tests search
	/// it for entries such as "log: achievements: 0", "GameCenterID Add" or a "warning:" prefix.
	/// xUnit makes a new instance for each test, so each test starts with an empty list.
	/// </summary>
	List<string> log = new List<string>();

	/// <summary>Boots at Boot, taps through the logo and waits until the title is open.</summary>
	GameRun Title(string player = "player1", string dataPath = null)
	{
		GameRun run = GameRun.Start("Boot", player, dataPath);
		// Output is pointed at log only after Start returns, so log gathers what is printed from
		// here on.
		Engine.Output = log.Add;
		// 0.5 s lets the boot logo start, the mouse tap skips it, and 3 s gives the title time to
		// open.
		run.Do("wait 0.5");
		run.Do("mouse");
		run.Do("wait 3");
		return run;
	}

	static void SetLanguage(string culture)
	{
		// Sets both the culture and the UI culture, so the two cannot disagree while the language
		// test runs.
		CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
	}

	/// <summary>
	/// Runs twice: once tapping during the logo and once waiting it out. Either way, a further 3 s
	/// must land on Title.
	/// </summary>
	[Theory]
	[InlineData("mouse")]
	[InlineData("wait 3")]
	public void BootLogoPlaysThenTapOrItsEndOpensTheTitleWithTheBanner(string next)
	{
		// The defaults boot at Boot with "player1" signed in and a new save folder.
		GameRun run = GameRun.Start();
		run.Do("wait 0.5");
		Assert.Contains("OutGame_logo", run.Shown("sound"));
		Assert.Equal(new[] { "Boot" }, run.Shown("scene"));
		run.Do(next);
		run.Do("wait 3");
		Assert.Equal(new[] { "Title" }, run.Shown("scene"));
		Assert.Equal(new[] { "shown" }, run.Shown("ad"));
		Assert.Contains("OutGame_menu", run.Shown("sound"));
		// Sign-in has already happened on the way to the title, with the default player id.
		Assert.True(OBMEREX_SocialManager.Instance.IsAuthenticated());

		// A listener that comes after the banner still hears its events through the manager.
		OBMEREX_AdBanner banner = OBMEREX_AdBannerManager.Instance.GetBanner();
		// The handler is added after the banner exists. _OnBannerLoaded is private and takes no
		// arguments, so it is called through reflection. The manager must pass the same banner
		// instance to the late listener.
		OBMEREX_AdBanner loaded = null;
		OBMEREX_AdBannerManager.Instance.onBannerLoaded += (sender, e) => loaded = e.banner;
		typeof(OBMEREX_AdBanner).GetMethod("_OnBannerLoaded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(banner, null);
		Assert.Same(banner, loaded);
	}

	[Fact]
	public void StartFromTheTitleLinksTheSaveDataAndOpensTheAlbumList()
	{
		GameRun run = Title();
		// Do returns the printed lines; "clicked" rather than "locked" shows input was open.
		Assert.Equal("clicked Button_Go", run.Do("click Button_Go")[0]);
		Assert.Contains("OutGame_SE_Decide", run.Shown("sound"));
		run.Do("wait 3");
		Assert.Equal(new[] { "Entrance" }, run.Shown("scene"));
		// This log entry is the evidence that the save data was linked to the signed-in id.
		Assert.Contains(log, l => l.Contains("GameCenterID Add"));
	}

	[Fact]
	public void AchievementsAndLeaderboardShowWhenSignedIn()
	{
		GameRun run = Title();
		run.Do("click Button_Achievement");
		run.Do("click Button_Leaderboard");
		// Both counts are 0 because nothing has been reported yet. In the debug-menu test they
		// become 1 after reporting.
		Assert.Contains("log: achievements: 0", log);
		Assert.Contains("log: leaderboards: 0", log);
		Assert.Equal(new[] { "hidden" }, run.Shown("indicator"));
	}

	[Fact]
	public void AchievementsWhenSignedOutSignInWhileInputIsLocked()
	{
		// Starts with no player id, and the next line checks that no one is signed in.
		GameRun run = Title(player: "");
		Assert.False(OBMEREX_SocialManager.Instance.IsAuthenticated());
		run.Do("click Button_Achievement");
		Assert.Equal(new[] { "shown" }, run.Shown("indicator"));
		// While the indicator is shown, a click is answered with a line starting "locked" instead
		// of being carried out. After 1 s the sign-in has settled and the same click goes through.
		Assert.StartsWith("locked", run.Do("click Button_Leaderboard")[0]);
		run.Do("wait 1");
		Assert.Equal(new[] { "hidden" }, run.Shown("indicator"));
		Assert.Equal("clicked Button_Leaderboard", run.Do("click Button_Leaderboard")[0]);
		Assert.Equal(new[] { "Title" }, run.Shown("scene"));
	}

	[Fact]
	public void StoreSyncLocksUntilTheStoreAnswersAndUnlocksOwnedSongs()
	{
		GameRun run = Title();
		// The first product starts locked. MarkBought makes the store report it as owned, so the
		// sync has something to restore.
		MOB_InAppPurchaseManager.ProductData product = MOB_InAppPurchaseManager.Instance.GetProductList()[0];
		Assert.False(product.unlocked);
		GoogleIAB.MarkBought(product.product_id);
		run.Do("click Button_StoreSync");
		Assert.Equal(new[] { "shown" }, run.Shown("indicator"));
		// The indicator and the input lock last until the store answers, which the 1 s wait
		// covers.
		Assert.StartsWith("locked", run.Do("click Button_Go")[0]);
		run.Do("wait 1");
		Assert.Equal(new[] { "hidden" }, run.Shown("indicator"));
		run.Do("click Button_Go");
		Assert.Contains(MOB_UserData.Instance.GetMusicList(), m => m.IsStoreContent() && m.IsUnlocked());
	}

	[Fact]
	public void AlteredSaveDataIsWipedAndTheTitleShowsTheErrorOnce()
	{
		GameRun run = Title();
		run.Do("click Button_Go");
		// Damages the save file written by the first run, then boots again on the same folder.
		Tamper(run.DataPath);
		run = Title(dataPath: run.DataPath);
		string error = MOB_ParamMessageManager.Instance.GetMessage(MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_SYS_Pop_ErrorUserData");
		Assert.Equal(new[] { error }, run.Shown("popup"));
		// The tampered user data is deleted rather than kept.
		Assert.False(OBMEREX_EncryptedPlayerPrefs.HasKey("mUserDatas"));
		run.Do("click PopupButton_C");
		run.Do("wait 1");
		Assert.Empty(run.Shown("popup"));
		// Reloading the title must not bring the popup back, so the error shows only once.
		MOB_SceneManager.Instance.LoadLevel(MOB_SceneManager.SCENE_ID.TITLE);
		run.Do("wait 3");
		Assert.Empty(run.Shown("popup"));
	}

	/// <summary>Alters one letter in the middle of every value of the save file, as a user editing it would.</summary>
	static void Tamper(string dataPath)
	{
		// Each line is expected as key, tab, value. The search starts halfway between the tab and
		// the line end. For example, a 21-character line with the tab at 5 starts at 5 + 16/2 =
		// 13. The first letter from there is changed: 'A' becomes 'B' and anything else becomes
		// 'A', so the letter always differs. If no letter follows that point, at is -1 and the
		// indexing throws.
		string file = System.IO.Path.Combine(dataPath, "PlayerPrefs.txt");
		string[] lines = System.IO.File.ReadAllLines(file);
		for (int i = 0; i < lines.Length; i++)
		{
			char[] chars = lines[i].ToCharArray();
			int tab = lines[i].IndexOf('\t');
			int at = Array.FindIndex(chars, tab + (chars.Length - tab) / 2, char.IsLetter);
			chars[at] = chars[at] == 'A' ? 'B' : 'A';
			lines[i] = new string(chars);
		}
		System.IO.File.WriteAllLines(file, lines);
	}

	[Fact]
	public void SaveDataAndOptionsSurviveARestartEncrypted()
	{
		GameRun run = Title();
		run.Do("click Button_Go");
		MOB_UserData.Instance.SetOptionBGM(false);
		MOB_UserData.Instance.RegistScore(1, MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY, 500, 7, true, false);
		// Joins every file in the save folder, so the plaintext checks cover whichever file holds
		// the data.
		string file = string.Join("", System.IO.Directory.GetFiles(run.DataPath).Select(System.IO.File.ReadAllText));
		Assert.DoesNotContain("player1", file);
		Assert.DoesNotContain("mOptionBGM", file);
		// Restarting on the same folder proves the values were stored and can be read back.
		run = Title(dataPath: run.DataPath);
		run.Do("click Button_Go");
		Assert.False(MOB_UserData.Instance.GetOptionBGM());
		// SE was never changed, so it keeps its on value while BGM stays off.
		Assert.True(MOB_UserData.Instance.GetOptionSE());
		// Index 0 is where the EASY score is read, matching the RegistScore call above.
		Assert.Equal(500, MOB_UserData.Instance.GetMusicList(1).GetSaveData().GetScore(0));
	}

	[Theory]
	[InlineData("ja-JP", "スタート")]
	[InlineData("en-US", "START")]
	public void TitleLabelsFollowTheMachineLanguage(string culture, string start)
	{
		// The culture is restored in finally. Tests run one at a time, and later ones must not
		// inherit it.
		CultureInfo before = CultureInfo.CurrentCulture;
		try
		{
			SetLanguage(culture);
			GameRun run = Title();
			Assert.Contains(start, run.Shown("label"));
		}
		finally
		{
			SetLanguage(before.Name);
		}
	}

	[Fact]
	public void PopupButtonsCloseItAndRunTheirCallback()
	{
		GameRun run = Title();
		List<string> called = new List<string>();
		// A DOUBLE popup has left and right buttons but no C button. Each gets its own callback.
		MOB_PopupManager.Instance.Open("Sure?", MOB_PopupManager.PopupType.DOUBLE, new EventDelegate(() => called.Add("L")), new EventDelegate(() => called.Add("R")));
		Assert.Equal(new[] { "Sure?" }, run.Shown("popup"));
		Assert.DoesNotContain("PopupButton_C", run.Shown("button"));
		// A click straight after opening does nothing, so no callback runs yet.
		run.Do("click PopupButton_R");
		Assert.Empty(called);
		run.Do("wait 0.5");
		run.Do("click PopupButton_R");
		run.Do("wait 0.5");
		// After the popup has settled, the right button runs only its own callback and closes the
		// popup.
		Assert.Equal(new[] { "R" }, called);
		Assert.Empty(run.Shown("popup"));
	}

	[Fact]
	public void PurchaseStartsBillingListsTheShopAndAnswersEachStoreReplyWithAPopup()
	{
		GameRun run = Title();
		MOB_InAppPurchaseManager iap = MOB_InAppPurchaseManager.Instance;
		Assert.True(iap.IsReady());
		// Assert.Equal on sequences compares order, so products must follow the shop table's
		// android ids row by row.
		Assert.Equal(MOB_ParamManager.Instance.GetShop().Select(s => s.product_id_android), iap.GetProductList().Select(p => p.product_id));
		Assert.All(iap.GetProductList(), p => Assert.True(p.valid));
		MOB_InAppPurchaseManager.ProductData product = iap.GetProductList()[0];
		// Without MarkBought the store refuses, giving the error popup and leaving the product
		// locked.
		iap.RequestPurchase(product.unlock_content_id);
		run.Do("wait 0.5");
		Assert.Equal(new[] { Message("_TXT_SYS_Pop_ErrorPurchase") }, run.Shown("popup"));
		Assert.False(product.unlocked);
		run.Do("click PopupButton_C");
		GoogleIAB.MarkBought(product.product_id);
		iap.RequestPurchase(product.unlock_content_id);
		run.Do("wait 0.5");
		Assert.Equal(new[] { Message("_TXT_SYS_Pop_Purchased") }, run.Shown("popup"));
		Assert.True(product.unlocked);
	}

	/// <summary>
	/// Looks up a SYSTEM-sheet message in the current language.
	/// </summary>
	static string Message(string key)
	{
		return MOB_ParamMessageManager.Instance.GetMessage(MOB_ParamMessageManager.SHEET.SYSTEM, key);
	}

	[Fact]
	public void SignInAsAnotherPlayerGoesBackToTheTitle()
	{
		GameRun run = Title();
		run.Do("click Button_Go");
		run.Do("wait 3");
		Assert.Equal("Entrance", run.Shown("scene")[0]);
		// Changes the id the host will sign in with. The sign-out and sign-in that follow bring
		// back a different player, which sends the game to Title.
		run.Do("player player2");
		OBMEREX_SocialManager.Instance.SignOut();
		OBMEREX_SocialManager.Instance.Authenticate();
		run.Do("wait 3");
		Assert.Equal(new[] { "Title" }, run.Shown("scene"));
		Assert.Equal("player2", OBMEREX_SocialManager.Instance.GetGameCenterId());
	}

	[Fact]
	public void DebugMenuPagesDoWhatTheirButtonsName()
	{
		GameRun run = Title();
		// Opens the debug menu; each later "gui" command presses the button with that text.
		run.Do("gui DEBUG");
		run.Do("gui LOADING ICON ON");
		Assert.Equal(new[] { "shown" }, run.Shown("indicator"));
		run.Do("gui LOADING ICON OFF");
		Assert.Equal(new[] { "hidden" }, run.Shown("indicator"));
		// The assertions expect the language opposite to the one named in brackets after each
		// press.
		run.Do("gui DebugLanguageChage[Japanese]");
		run.Do("wait 0.1");
		Assert.Contains("START", run.Shown("label"));
		run.Do("gui DebugLanguageChage[English]");
		run.Do("wait 0.1");
		Assert.Contains("スタート", run.Shown("label"));
		run.Do("gui OUT");
		// 2.1 s covers the fade, so the fade sprite is present after OUT and gone after IN.
		run.Do("wait 2.1");
		Assert.Contains("UI_Common_Fade", run.Shown("sprite"));
		run.Do("gui IN");
		run.Do("wait 2.1");
		Assert.DoesNotContain("UI_Common_Fade", run.Shown("sprite"));
		// With the system camera off, even the popup's button answers "locked" until it is
		// switched back on.
		run.Do("gui SystemCameraOFF");
		MOB_PopupManager.Instance.Open("x");
		run.Do("wait 0.5");
		Assert.StartsWith("locked", run.Do("click PopupButton_C")[0]);
		run.Do("gui SystemCameraON");
		Assert.Equal("clicked PopupButton_C", run.Do("click PopupButton_C")[0]);

		run.Do("gui Social");
		run.Do("gui ReportAchievement");
		run.Do("gui Report LeaderBoard");
		// The report buttons set progress 10 on this achievement id and score 1 on this
		// leaderboard.
		Assert.Equal(10, PlayGamesPlatform.Instance.Progress["ACHIEVEMENT_ID_PLACEHOLDER_01"]);
		Assert.Equal(1, PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_PLACEHOLDER"]);
		run.Do("gui Show Achievements");
		run.Do("gui Show Leaderboard");
		// Both counts are 1 now, against 0 before anything was reported.
		Assert.Contains("log: achievements: 1", log);
		Assert.Contains("log: leaderboards: 1", log);
		run.Do("gui SignOut");
		run.Do("wait 0.1");
		Assert.Contains("Authenticated = False", run.Shown("gui"));
		run.Do("gui Authenticate");
		run.Do("wait 0.1");
		Assert.Contains("ID = player1", run.Shown("gui"));

		run.Do("click Button_Go");
		run.Do("wait 3");
		run.Do("gui UserData");
		run.Do("gui BGM[True]");
		// After pressing BGM[True], the option reads off.
		Assert.False(MOB_UserData.Instance.GetOptionBGM());
		run.Do("gui RegistScore");
		// The RegistScore button leaves a score of 4 at index 0 of music 1.
		Assert.Equal(4, MOB_UserData.Instance.GetMusicList(1).GetSaveData().GetScore(0));
		run.Do("gui ************ Delete All SaveData ***********");
		Assert.False(OBMEREX_EncryptedPlayerPrefs.HasKey("mUserDatas"));

		run.Do("gui Purchase");
		run.Do("wait 0.1");
		Assert.Contains("State[READY]", run.Shown("gui"));

		run.Do("gui AdMob");
		run.Do("gui hide");
		Assert.Equal(new[] { "hidden" }, run.Shown("ad"));
		run.Do("gui show");
		Assert.Equal(new[] { "shown" }, run.Shown("ad"));

		run.Do("gui Scene");
		// Page LOAD 5 opens the HowTo scene.
		run.Do("gui LOAD 5");
		run.Do("wait 3");
		Assert.Equal(new[] { "HowTo" }, run.Shown("scene"));

		run.Do("gui OFF");
		run.Do("wait 0.1");
		Assert.Empty(run.Shown("gui"));
	}

	[Fact]
	public void ButtonsSoundOutlinedLabelsCarryTheirCopiesAndTheSpriteIsPicked()
	{
		GameRun run = Title();
		run.Do("click Button_Leaderboard");
		Assert.Contains("OutGame_SE_Decide", run.Shown("sound"));
		OBMEREX_UILabel outlined = UnityEngine.Object.FindObjectOfType<OBMEREX_UILabel>();
		// Expects nine quads of four vertices per character. A 5-character text gives 9 * 4 * 5 =
		// 180 vertices.
		Assert.Equal(9 * 4 * outlined.text.Length, outlined.geometry.verts.size);
		// One sprite whose name begins with UI_Title_Chara must be on the title.
		Assert.Contains(run.Shown("sprite"), s => s.StartsWith("UI_Title_Chara"));
	}

	// ---- the rules the jobs rest on

	[Fact]
	public void SaveDataIsChosenBySignInId()
	{
		Title();
		MOB_UserData data = MOB_UserData.Instance;
		// Keeps a reference to the user list fetched by field name, so the counts below see
		// changes made through data.
		List<MOB_SaveDataUser> users = (List<MOB_SaveDataUser>)Build.Get(data, "mUserDatas");
		// With no id, the score is registered before any user exists. Choosing "a" then gives a
		// single user that holds that 100.
		data.SetupCurrentUserSaveData(null);
		data.RegistScore(1, MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY, 100, 1, false, false);
		data.SetupCurrentUserSaveData("a");
		Assert.Single(users);
		Assert.Equal(100, data.GetMusicList(1).GetSaveData().GetScore(0));
		// A new id adds a second entry with no scores.
		data.SetupCurrentUserSaveData("b");
		Assert.Equal(2, users.Count);
		Assert.Equal(0, data.GetMusicList(1).GetSaveData().GetScore(0));
		// Returning to "a" finds its entry again without adding one.
		data.SetupCurrentUserSaveData("a");
		Assert.Equal(100, data.GetMusicList(1).GetSaveData().GetScore(0));
		Assert.Equal(2, users.Count);
	}

	[Fact]
	public void EncryptedPrefsKeepTheValueAcrossARestartAndGiveNothingOnceAltered()
	{
		GameRun run = GameRun.Start("Title");
		OBMEREX_EncryptedPlayerPrefs.SetString("k", "{\"v\":1}");
		PlayerPrefs.Save();
		// No "{" in the file shows the JSON is not stored as plain text.
		Assert.DoesNotContain("{", System.IO.File.ReadAllText(System.IO.Path.Combine(run.DataPath, "PlayerPrefs.txt")));
		GameRun.Start("Title", dataPath: run.DataPath);
		Assert.Equal("{\"v\":1}", OBMEREX_EncryptedPlayerPrefs.GetString("k"));
		Tamper(run.DataPath);
		GameRun.Start("Title", dataPath: run.DataPath);
		// After tampering, the key still exists, but its value reads as empty.
		Assert.True(OBMEREX_EncryptedPlayerPrefs.HasKey("k"));
		Assert.Equal(string.Empty, OBMEREX_EncryptedPlayerPrefs.GetString("k"));
	}

	[Fact]
	public void ParameterTablesLoadEveryRowTheGameAsksFor()
	{
		GameRun.Start("Title");
		MOB_ParamManager param = MOB_ParamManager.Instance;
		Assert.NotEmpty(param.GetMusic());
		// The table needs at least one free song (id <= 0) and one whose positive id matches a
		// shop row.
		Assert.Contains(param.GetMusic(), m => m.unlock_content_id <= 0);
		Assert.Contains(param.GetMusic(), m => param.GetShop().Exists(s => s.unlock_content_id == m.unlock_content_id && m.unlock_content_id > 0));
		// Achievements 1 to 10 must each carry an android id.
		for (int i = 1; i <= 10; i++)
		{
			Assert.False(string.IsNullOrEmpty(param.GetAchievement(i).android_id));
		}
		foreach (string scene in new[] { "Entrance", "DifficultyOption", "HowTo" })
		{
			Assert.NotNull(param.GetBalloon(scene));
		}
	}

	[Fact]
	public void MessagesComeInTheAskedLanguageAndMissingKeysGiveEmpty()
	{
		GameRun.Start("Title");
		// Start alone does not hook Output (Title does), so it is set here to catch the warning.
		Engine.Output = log.Add;
		MOB_ParamMessageManager msg = MOB_ParamMessageManager.Instance;
		string ja = msg.GetMessage(SystemLanguage.Japanese, MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_SYS_Title_Start");
		string en = msg.GetMessage(SystemLanguage.English, MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_SYS_Title_Start");
		Assert.Equal("スタート", ja);
		Assert.Equal("START", en);
		// A missing key gives an empty string and logs a warning naming the key.
		Assert.Equal(string.Empty, msg.GetMessage(SystemLanguage.English, MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_NO_SUCH_KEY"));
		Assert.Contains(log, l => l.StartsWith("warning:") && l.Contains("_TXT_NO_SUCH_KEY"));
		// A language the table lacks gives an empty string.
		Assert.Equal(string.Empty, msg.GetMessage(SystemLanguage.French, MOB_ParamMessageManager.SHEET.SYSTEM, "_TXT_SYS_Title_Start"));
	}

	[Fact]
	public void StateModuleChangesOnItsNextUpdateEndBeforeBeginAndByPriority()
	{
		List<string> calls = new List<string>();
		OBMEREX_StateModule sm = new OBMEREX_StateModule();
		foreach (int s in new[] { 1, 2, 3 })
		{
			// States 1 to 3 are added. Only state 3 has priority 1. Each callback records begin
			// with the previous state, update, and end with the next state.
			sm.AddStateData(s, s == 3 ? 1 : 0, pre => calls.Add("begin" + s + "<" + pre), () => calls.Add("update" + s), next => calls.Add("end" + s + ">" + next));
		}
		// SetNextState only queues the change, so nothing runs until Update.
		Assert.True(sm.SetNextState(1));
		Assert.Empty(calls);
		// The first Update begins state 1 (previous -1) and updates it. The second only updates
		// it. The timer then reads 0.1 + 0.1 = 0.2, compared to three decimals.
		sm.Update(0.1f);
		sm.Update(0.1f);
		Assert.Equal(0.2f, sm.GetTimer(), 3);
		Assert.True(sm.SetNextState(3));
		// With state 3 queued, lower-priority state 2 is refused. Unknown state 9 is refused too.
		Assert.False(sm.SetNextState(2));
		Assert.False(sm.SetNextState(9));
		// One Update ends state 1 toward 3, begins 3 from 1, and runs update3 in the same call.
		sm.Update(0.1f);
		Assert.Equal(new[] { "begin1<-1", "update1", "update1", "end1>3", "begin3<1", "update3" }, calls);
		Assert.Equal(3, sm.GetState());
	}
}
