/*
 * Connects game events to the social service through the OBMEREX_SocialManager base. Achievements
 * are looked up in MOB_ParamManager and reported under their android_id, and scores go to a single
 * fixed leaderboard id. A user change sends the game back to the title scene with a fade. A debug
 * panel shows sign-in state and triggers the base class's show, reset, report, sign-out and
 * authenticate calls.
 */
using UnityEngine;

public class MOB_SocialManager : OBMEREX_SocialManager
{
	public void ReportAchievement(int achievement_id, double progress)
	{
		//DBから実績名を引く
		MOB_List_Achievement data = OBMEREX_SingletonMonoBehaviour<MOB_ParamManager>.Instance.GetAchievement(achievement_id);
		// An id with no row logs an error and reports nothing.
		if(data == null) {
			Debug.LogError("achievement param null . achievement_id = " + achievement_id);
			return;
		}

		//ハードコーディング...
		string id = data.android_id;
		// progress is passed to the base ReportProgress unchanged.
		this.ReportProgress(id, progress);
	}

	public void ReportLeaderBoard(long score)
	{
		//ハードコーディング...
		string id = "LEADERBOARD_ID_PLACEHOLDER";
		this.ReportScore(id, score);
	}

	protected override void OnChangeUser()
	{
		//タイトルに移動
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.LoadLevel(MOB_SceneManager.SCENE_ID.TITLE, MOB_SceneManager.SCENE_ANIM_TYPE.FADE);
	}

	protected override void OnDebugGUI()
	{
		int			 lHeight = 22;
		int			 sHeight = 64;
		GUILayout.Box(string.Empty, GUILayout.Height(sHeight));

		//Color
		GUI.color = Color.white;

		//showInfoText
		GUILayout.BeginHorizontal();
		GUILayout.Box("Authenticated = " + this.IsAuthenticated(), GUILayout.Height(lHeight));
		GUILayout.Box("Authenticateing = " + this.IsAuthenticateing(), GUILayout.Height(lHeight));
		GUILayout.Box("ID = " + this.GetGameCenterId(), GUILayout.Height(lHeight));
		GUILayout.Box("NAME = " + this.GetGameCenterUserName(), GUILayout.Height(lHeight));
		GUILayout.EndHorizontal();

		//BooleanInfo
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Show Achievements", GUILayout.Height(sHeight))) {
			ShowAchievements();
		}
		if(GUILayout.Button("Reset Achievements", GUILayout.Height(sHeight))) {
			ResetAllAchievements();
		}
		if(GUILayout.Button("ReportAchievement", GUILayout.Height(sHeight))) {
			// Test report: achievement 1 with progress 10.
			this.ReportAchievement(1, 10);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Show Leaderboard", GUILayout.Height(sHeight))) {
			ShowLeaderboard();
		}
		if(GUILayout.Button("Report LeaderBoard", GUILayout.Height(sHeight))) {
			// Test report with a score of 1.
			this.ReportLeaderBoard(1);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if(GUILayout.Button("SignOut", GUILayout.Height(sHeight))) {
			SignOut();
		}
		if(GUILayout.Button("Authenticate", GUILayout.Height(sHeight))) {
			Authenticate();
		}
		GUILayout.EndHorizontal();
	}
}
