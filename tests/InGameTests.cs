// Jobs 9, 10, 18, 19 through the host (play a song, score saving, ad sample, in-game check), and the rules the play rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class InGameTests
{
	static MOB_InGameManager Manager { get { return MOB_InGameManager.GetInstance(); } }

	static T Get<T>(object target, string field)
	{
		return (T)Build.Get(target, field);
	}

	static string State { get { return Build.Get(Manager, "_state").ToString(); } }
	static int Excellent { get { return Get<int>(Manager, "m_excelentHitCount"); } }
	static int Good { get { return Get<int>(Manager, "m_goodHitCount"); } }
	static int Combo { get { return Get<int>(Manager, "m_comboCount"); } }
	static MOB_InGameBase Base { get { return Get<MOB_InGameBase>(Manager, "m_base"); } }
	static MOB_InGameStage Stage { get { return Get<MOB_InGameStage>(Manager, "m_stage"); } }
	static float MaskScale { get { return Get<GameObject>(Base, "m_mask").transform.localScale.x; } }

	static void StepUntil(Func<bool> done, float seconds = 60f)
	{
		for (int i = 0; i < seconds * 60f && !done(); i++)
		{
			Engine.Step();
		}
		Assert.True(done());
	}

	static void WaitPlay(float time)
	{
		StepUntil(() => Manager.GetPlayTime() >= time);
	}

	/// <summary>From the logo and title to the album list, the first song (1, free), then the difficulty's button; waits until the notes play.</summary>
	static GameRun FromDifficulty(int difficulty, string dataPath = null)
	{
		GameRun run = GameRun.Start(dataPath: dataPath);
		run.Do("wait 0.5");
		run.Do("mouse");
		run.Do("wait 3");
		run.Do("click Button_Go");
		run.Do("wait 3");
		run.Do("click ButtonAlbum(Clone)");
		run.Do("wait 2");
		Assert.Equal(new[] { "DifficultyOption" }, run.Shown("scene"));
		run.Do("click ButtonDifficulty" + (difficulty + 1));
		StepUntil(() => State == "GamePlayable");
		return run;
	}

	/// <summary>Starts at InGame with song 1 at the difficulty (for the rules, which end before the result); waits until the notes play.</summary>
	static GameRun Straight(int difficulty)
	{
		MOB_InGameMain.SetInGameParam(1, (MOB_GAME_DEFINE.MUSIC_DIFFICULTY)difficulty, 0);
		GameRun run = GameRun.Start("InGame");
		StepUntil(() => State == "GamePlayable");
		return run;
	}

	/// <summary>Touches the screen point over world point (x, y): the main camera shows one unit a pixel around the origin.</summary>
	static void Touch(GameRun run, float x, float y)
	{
		run.Do(FormattableString.Invariant($"touch {x + 640f} {y + 360f}"));
	}

	/// <summary>Moves the player to height y: a touch puts him 80 below the point.</summary>
	static void MoveTo(GameRun run, float y)
	{
		Touch(run, InGameScenes.ScrollOffset, y + 80f);
	}

	static float NoteY(MOB_List_Note note)
	{
		return Mathf.Lerp(InGameScenes.GroundBottom, InGameScenes.GroundTop, note.height);
	}

	/// <summary>Dead on: a hand tapped 100 above its foot; a special (it bobs) where it is when its window opens, 28 below its height.</summary>
	static Vector2? Dead(int i, MOB_List_Note note)
	{
		return note.mobType == InGameScenes.KindHand ? new Vector2(0f, 100f) : new Vector2(0f, note.mobType == InGameScenes.KindSpecial ? -25f : 0f);
	}

	/// <summary>Plays notes from..to of the chart. For a mob note, aim gives the player's offset from its height from 0.3 s before it
	/// (null: 200 away); for a hand note, the tap's offset from the hand 0.2 s before it (null: no tap).</summary>
	static List<MOB_List_Note> Play(GameRun run, Func<int, MOB_List_Note, Vector2?> aim, int from = 0, int to = int.MaxValue)
	{
		List<MOB_List_Note> notes = Stage.GetNoteList();
		for (int i = from; i < notes.Count && i <= to; i++)
		{
			MOB_List_Note note = notes[i];
			Vector2? a = aim(i, note);
			if (note.mobType == InGameScenes.KindHand)
			{
				WaitPlay(note.time - 0.2f);
				if (a != null)
				{
					Vector3 hand = UnityEngine.Object.FindObjectOfType<MOB_InGameNoteHand>().GetPosition();
					run.Do("release");
					Touch(run, hand.x + a.Value.x, hand.y + a.Value.y);
				}
			}
			else
			{
				WaitPlay(note.time - 0.3f);
				float y = NoteY(note);
				MoveTo(run, a != null ? y + a.Value.y : (y > -80f ? y - 200f : y + 200f));
			}
			WaitPlay(note.time + 0.1f);
		}
		return notes;
	}

	static string Msg(string key)
	{
		return MOB_ParamMessageManager.Instance.GetMessage(MOB_ParamMessageManager.SHEET.IN_GAME, key);
	}

	//----------------------------------------------------------------
	// Jobs.

	[Fact]
	public void Job9_PlayFromDifficultyToTheResultAndBack()
	{
		GameRun run = FromDifficulty(1);
		Assert.Equal(new[] { "Stage01", "InGame_Base" }, run.Shown("scene"));
		Assert.Equal(new[] { "hidden" }, run.Shown("ad"));
		bool lit = false;
		Action watch = () => lit |= Manager.GetNotePropsList().Any(p => p.m_model.activeSelf);
		Engine.FrameEnded += watch;

		// Every note dead on but the third (a tap mob), which passes by: it breaks the combo.
		Play(run, (i, n) => i == 2 ? null : Dead(i, n), 0, 2);
		Assert.Equal(2, Excellent);
		Assert.Equal(0, Combo);
		Play(run, Dead, 3);
		Assert.Equal(8, Excellent);
		Assert.Equal(6, Combo);
		Assert.True(MaskScale > 0.3f);
		// The fifth normal mob brings one in, the special at once; props lit through the mask.
		Assert.Single(Get<List<MOB_InGameNoteMob>>(Manager, "m_joinMobList"));
		Assert.Single(Get<List<MOB_InGameNoteMob>>(Manager, "m_joinSpecialMobList"));
		Engine.FrameEnded -= watch;
		Assert.True(lit);

		// Rate 8/9: the five curves give 15 20 20 20 14.
		StepUntil(() => run.Shown("label").Contains(Msg("_TXT_IN_GAME_SCORE").Replace("[SCORE]", "89")));
		List<string> labels = run.Shown("label");
		Assert.Equal(new[] { "15", "20", "20", "20", "14" }, labels.Where(l => l.Length == 2 && char.IsDigit(l[0])));
		Assert.Contains(Msg("_TXT_IN_GAME_CH_SP_001") + "\n" + Msg("_TXT_IN_GAME_CH_A_001"), labels);
		Assert.Contains(labels, l => l == Msg("_TXT_IN_GAME_COMMENT_A01") || l == Msg("_TXT_IN_GAME_COMMENT_A02"));
		StepUntil(() => run.Shown("sound").Contains("InGame_Result_70over"));
		StepUntil(() => run.Shown("scene").SequenceEqual(new[] { "Entrance" }));
	}

	[Fact]
	public void Job10_PlaySavesTheScoreAndReportsIt()
	{
		GameRun run = FromDifficulty(0);
		Play(run, Dead);
		StepUntil(() => run.Shown("scene").SequenceEqual(new[] { "Entrance" }));

		PlayGamesPlatform social = PlayGamesPlatform.Instance;
		Assert.Equal(100.0, social.Progress["ACHIEVEMENT_ID_PLACEHOLDER_01"]);
		Assert.Equal(9.0, social.Progress["ACHIEVEMENT_ID_PLACEHOLDER_05"]);
		Assert.Equal(1.0, social.Progress["ACHIEVEMENT_ID_PLACEHOLDER_09"]);
		Assert.Equal(100.0, social.Progress["ACHIEVEMENT_ID_PLACEHOLDER_10"]);
		Assert.False(social.Progress.ContainsKey("ACHIEVEMENT_ID_PLACEHOLDER_02"));
		Assert.Equal(100L, social.Scores["LEADERBOARD_ID_PLACEHOLDER"]);

		// A second play, worse, on the same save after a restart: best kept, clears and totals add up.
		run = FromDifficulty(0, run.DataPath);
		Play(run, (i, n) => i < 4 ? Dead(i, n) : null);
		StepUntil(() => run.Shown("scene").SequenceEqual(new[] { "Entrance" }));
		GameRun.Start(dataPath: run.DataPath).Do("wait 0.5");
		MOB_SaveDataUser user = Get<List<MOB_SaveDataUser>>(MOB_UserData.Instance, "mUserDatas").Single();
		int second = user.GetTotalScore() - 100;
		Assert.InRange(second, 1, 99);
		Assert.Equal(100, user.GetMusicScore(1, 0));
		Assert.Equal(2, user.GetMusicClearCnt(1, 0));
		Assert.Equal(0, user.GetMusicClearCnt(1, 1));
		Assert.Equal(2, user.GetPlayCount());
		Assert.Equal(13L, user.GetHitCount());
	}

	[Fact]
	public void Job18_AdSampleButtonsHideShowAndRefreshTheBanner()
	{
		GameRun run = GameRun.Start("MobSample");
		run.Do("gui Show Ad");
		Assert.Equal("shown", run.Shown("ad").Single());
		run.Do("gui Hide Ad");
		run.Do("gui Refresh Ad");
		Assert.Equal(1, AdMobManager.instance.refreshCount);
		Assert.Equal(new[] { "Hide Ad", "Show Ad", "Refresh Ad" }, run.Shown("gui"));
	}

	[Fact]
	public void Job19_InGameCheckBobsMobsPlaysEffectsScrollsAndCountsFrames()
	{
		GameRun run = GameRun.Start("Test_InGamePerf");
		run.Do("wait 0.1");
		List<MOB_InGameNoteMob> mobs = UnityEngine.Object.FindObjectsOfType<MOB_InGameNoteMob>().ToList();
		Assert.Equal(27, mobs.Count);
		Assert.All(mobs, m => Assert.True(m.m_animation.IsPlaying("hit")));
		float y = mobs[0].transform.localPosition.y;
		GameObject bg = Engine.SceneObjects.First(o => o.name == "Bg0");
		float x = bg.transform.localPosition.x;
		run.Do("wait 0.3");
		Assert.NotEqual(y, mobs[0].transform.localPosition.y);
		Assert.True(bg.transform.localPosition.x < x);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<MOB_InGameEffect>(), e => e.IsPlaying());
		Assert.Equal(new[] { "FPS:0" }, run.Shown("label"));
		run.Do("wait 1");
		Assert.Matches("^FPS:6[01]$", run.Shown("label").Single());
		// Each piece wraps on its own, so the three stay side by side over the view.
		run.Do("wait 1.2");
		Assert.All(Engine.SceneObjects.Where(o => o.name.StartsWith("Bg")), o => Assert.InRange(o.transform.localPosition.x, -960f, 960f));
	}

	//----------------------------------------------------------------
	// Rules.

	[Fact]
	public void MobNotesAreHitWithinTheirTimeAndHeightWindows()
	{
		GameRun run = Straight(0);
		List<MOB_List_Note> notes = Stage.GetNoteList();

		// On the note's height early: the hit comes on the first frame of the window, 0.1 s before the note.
		MoveTo(run, NoteY(notes[0]));
		StepUntil(() => Excellent == 1);
		Assert.InRange(Manager.GetPlayTime(), notes[0].time - 0.1f, notes[0].time - 0.1f + 1f / 60f + 0.001f);

		// On its height only after the window (1/30 s past the note): missed, combo broken.
		Play(run, (i, n) => null, 1, 1);
		WaitPlay(notes[1].time + 0.05f);
		MoveTo(run, NoteY(notes[1]));
		WaitPlay(notes[1].time + 0.3f);
		Assert.Equal(1, Excellent);
		Assert.Equal(0, Combo);

		// Heights: within 32 excellent, within 64 good, farther nothing.
		float[] offsets = { 0f, 0f, 30f, -40f, 200f, 70f, 0f, 60f, -20f };
		Play(run, (i, n) => i == 6 ? null : new Vector2(0f, offsets[i]), 2);
		Assert.Equal(3, Excellent);
		Assert.Equal(2, Good);
	}

	[Fact]
	public void HandNotesAreHitByATapInsideTheirBox()
	{
		// The box: 128 either side of the hand, from its foot to 256 above; one tap in the window decides.
		(Vector2 tap, bool hit)[] cases = { (new Vector2(-120f, 250f), true), (new Vector2(140f, 100f), false), (new Vector2(0f, -20f), false) };
		foreach (var c in cases)
		{
			GameRun run = Straight(3);
			Play(run, (i, n) => n.mobType == InGameScenes.KindHand ? c.tap : Dead(i, n), 0, 6);
			Assert.Equal(c.hit ? 7 : 6, Excellent);
			Assert.Equal(c.hit ? 7 : 0, Combo);
		}
	}

	[Fact]
	public void ComboGrowsTheMaskUpToItsCap()
	{
		GameRun run = Straight(0);
		Assert.Equal(0.3f, MaskScale, 4);
		Play(run, Dead, 0, 1);
		Assert.Equal(Mathf.Lerp(0.3f, 1f, 2f / 64f), MaskScale, 4);
		Play(run, (i, n) => null, 2, 2);
		Assert.Equal(0.3f, MaskScale, 4);

		System.Reflection.MethodInfo add = typeof(MOB_InGameManager).GetMethod("AddCombo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		for (int i = 0; i < 70; i++)
		{
			add.Invoke(Manager, null);
		}
		Assert.Equal(64, Combo);
		Assert.Equal(1f, MaskScale, 4);
	}

	[Fact]
	public void EveryFifthMobOfAKindJoinsAndSpecialsJoinAtOnce()
	{
		GameRun run = Straight(0);
		MOB_InGameFormation formation = Stage.GetFormation();
		Play(run, Dead, 0, 4);
		List<MOB_InGameNoteMob> joined = Get<List<MOB_InGameNoteMob>>(Manager, "m_joinMobList");
		List<MOB_InGameNoteMob> specials = Get<List<MOB_InGameNoteMob>>(Manager, "m_joinSpecialMobList");
		Assert.Empty(joined);
		Assert.Single(specials);
		Assert.True(specials[0].IsSpecial());

		// The fifth normal mob brings in the oldest one, to the first place; two tap mobs bring none.
		Play(run, Dead, 5);
		MOB_InGameNoteMob first = UnityEngine.Object.FindObjectsOfType<MOB_InGameNoteMob>().Single(m => m.name.StartsWith("Note0000"));
		Assert.Equal(new[] { first }, joined);
		Vector3 place = formation.GetPlace(0).position;
		Assert.True(Mathf.Abs(first.transform.position.x - place.x) < 20f);
		Assert.True(Mathf.Abs(specials[0].transform.position.x - formation.GetSPPlace(0).position.x) < 20f);

		// Arranged under a manager away from the origin, a member sets off from where it stands.
		first.transform.parent.position = new Vector3(0f, 200f, 0f);
		Vector3 from = first.transform.position;
		first.Arrange(formation.GetPlace(1), Manager.GetPlayTime() + 1f);
		Engine.Step();
		Assert.True(Mathf.Abs(first.transform.position.y - from.y) < 20f);
	}

	[Fact]
	public void PlayClockKeepsTheStageTrackWhenResumedDuringTheGoalTrack()
	{
		GameRun run = Straight(0);
		MOB_InGameAudioPlayer audio = Stage.GetAudioPlayer();
		StepUntil(() => audio.GetBGMPlayTime() > InGameScenes.BgmLength + 1f);
		float before = audio.GetBGMPlayTime();
		audio.gameObject.SendMessage("OnApplicationPause", false);
		Engine.Step();
		Assert.InRange(audio.GetBGMPlayTime(), before, before + 0.1f);
	}

	[Fact]
	public void ResultNamesFillFromTheFirstLabelAgainAfterInitialize()
	{
		GameRun run = Straight(0);
		MOB_InGameResult result = Base.GetResult();
		result.EntryMobName("A");
		result.Initialize();
		result.EntryMobName("B");
		Assert.Equal("B", Get<List<UILabel>>(result, "m_mobNameLabelList")[0].text);
	}

	[Fact]
	public void FiveScoreCurvesMapTheRate()
	{
		Delegate[] curves = (Delegate[])typeof(MOB_InGameResult).GetField("ScoreFuncTable", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Func<float, int[]> scores = rate => curves.Select(f => (int)f.DynamicInvoke(rate)).ToArray();
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, scores(0f));
		Assert.Equal(new[] { 5, 15, 15, 18, 2 }, scores(0.5f));
		Assert.Equal(new[] { 15, 20, 20, 20, 14 }, scores(8f / 9f));
		Assert.Equal(new[] { 20, 20, 20, 20, 20 }, scores(1f));
	}

	[Fact]
	public void CommentAndStarSoundFollowTheTotal()
	{
		GameRun run = Straight(0);
		MOB_InGameResult result = Base.GetResult();
		UILabel total = Get<UILabel>(result, "m_totalScoreLabel");
		UILabel comment = Get<UILabel>(result, "m_resultCommentLabel");
		MOB_AudioTrigger star = Get<MOB_AudioTrigger>(result, "m_starAudioTrigger");
		(float rate, int total, string band, string sound)[] cases =
		{
			(0.3f, 36, "C", "70under"), (0.35f, 40, "B", "70under"), (0.65f, 69, "B", "70under"), (0.7f, 72, "A", "70over"),
		};
		foreach (var c in cases)
		{
			Assert.Equal(c.total, result.Play(c.rate, 5f));
			Assert.Equal(Msg("_TXT_IN_GAME_SCORE").Replace("[SCORE]", c.total.ToString()), total.text);
			Assert.Contains(comment.text, new[] { Msg("_TXT_IN_GAME_COMMENT_" + c.band + "01"), Msg("_TXT_IN_GAME_COMMENT_" + c.band + "02") });
			Assert.Equal("InGame_Result_" + c.sound, star.audioId);
		}
	}

	[Fact]
	public void BestScoreIsKeptAndEveryClearCounts()
	{
		MOB_SaveDataUserMusicScore song = new MOB_SaveDataUserMusicScore(3);
		song.SetScore(0, 80, true);
		song.SetScore(0, 60, true);
		song.SetScore(0, 90, false);
		song.SetScore(2, 50, true);
		Assert.Equal(90, song.GetScore(0));
		Assert.Equal(2, song.GetClearCnt(0));
		Assert.Equal(50, song.GetScore(2));
		Assert.Equal(1, song.GetClearCnt(2));
		Assert.Equal(0, song.GetScore(1));
	}
}
