/*
 * Stores each user's play records and the sound options as JSON under two encrypted player-pref
 * keys. MOB_UserData loads both in Initialize. SetupCurrentUserSaveData then picks the current
 * MOB_SaveDataUser, gives it empty score records for every listed music and difficulty, and builds
 * the music list from those records. A score goes from MOB_UserData.RegistScore into
 * MOB_SaveDataUser, which updates per-music bests, totals and achievements before the whole user
 * list is saved. Accessors that touch the current user need SetupCurrentUserSaveData to have run
 * first, because the current user stays null until then.
 */
using UnityEngine;
using System; 					// Convert .
using System.Collections.Generic; 
using LitJson;

//! Save Data  for  User  .
public class MOB_SaveDataUser
{
	/// <summary>
	/// Empty until a game service ID is attached; _SetupCurrentUserSaveData matches users by this
	/// value.
	/// </summary>
	public string mGCID = string.Empty;
	/// <summary>
	/// Seconds since the Unix epoch, set from GetNowUnixTime; the user with the largest value
	/// becomes current.
	/// </summary>
	public int mLastLoginTime;
	public int mCharaID;
	/// <summary>
	/// One entry per music ID, each holding per-difficulty scores; lookups go through
	/// __FindMusicScore.
	/// </summary>
	public List<MOB_SaveDataUserMusicScore> mMusicScores = new List<MOB_SaveDataUserMusicScore>();
	public int mPlayCount;
	public int mTotalScore; 
	/// <summary>
	/// Cumulative hit count, kept as a decimal string and parsed by GetHitCount; it starts null,
	/// which reads as 0.
	/// </summary>
	public string mHitCount;
	
	public MOB_SaveDataUser() {}
	
	
	public string GetGCID() { return mGCID; }
	public void SetGCID(string gcid) { mGCID = gcid; }

	public int GetLastLoginTime() { return mLastLoginTime; }
	public void SetLastLoginTime(int time) { mLastLoginTime = time; }

	public int GetCharaID() { return mCharaID; }
	public void SetCharaID(int id) { mCharaID = id; }
	
	/// <summary>
	/// Linear search by music ID; returns null when the user has no record for that music.
	/// </summary>
	public MOB_SaveDataUserMusicScore __FindMusicScore(int id){
		return mMusicScores.Find(tmp=>tmp.GetId()==id);
	}
	
	public List<MOB_SaveDataUserMusicScore> GetMusicScores() {
		return mMusicScores;
	}
	
	public int GetPlayCount() { return mPlayCount; }
	public int GetTotalScore() { return mTotalScore; }
	/// <summary>
	/// Convert.ToInt64 turns a null string into 0 and throws FormatException on non-numeric text.
	/// </summary>
	public long GetHitCount() { return Convert.ToInt64(mHitCount); }
	
	/// <summary>
	/// Updates the best score and clear count for the music and difficulty, adds to the play count,
	/// total score and hit count, then reports progress to the social manager. It does not save;
	/// MOB_UserData.RegistScore saves right after calling it.
	/// </summary>
	public void RegistScore(int _id,int _dif,int _score,int _hit_cnt,bool clear,bool full_combo)
	{
		SetMusicScore(_id,_dif,_score,clear);
		
		mPlayCount++;
		mTotalScore = mTotalScore + _score; 
		// Reads, adds and writes back as a string, e.g. "120" plus 30 hits becomes "150".
		mHitCount = (this.GetHitCount() + _hit_cnt).ToString();
		
		// The cast throws InvalidCastException if the singleton is not a MOB_SocialManager.
		MOB_SocialManager smgr = (MOB_SocialManager)OBMEREX_SocialManager.Instance;
		
		if( clear ){
			// A clear grants one achievement per difficulty, IDs 1 to 4; MAX or any other value
			// reports nothing.
			switch((MOB_GAME_DEFINE.MUSIC_DIFFICULTY)_dif){
				case MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY:smgr.ReportAchievement(1,100.0);break;
				case MOB_GAME_DEFINE.MUSIC_DIFFICULTY.NORMAL:smgr.ReportAchievement(2,100.0);break;
				case MOB_GAME_DEFINE.MUSIC_DIFFICULTY.HARD:smgr.ReportAchievement(3,100.0);break;
				case MOB_GAME_DEFINE.MUSIC_DIFFICULTY.VERY_HARD:smgr.ReportAchievement(4,100.0);break;
			}
		}
		long hit_cnt = this.GetHitCount();
		// Achievements 5 to 8 get a percentage of a fixed target: with 250 total hits, ID 5 gets
		// 250, ID 6 gets 25 and ID 7 gets 0.25.
		smgr.ReportAchievement(5,(double)hit_cnt / 100 * 100.0);
		smgr.ReportAchievement(6,(double)hit_cnt / 1000 * 100.0);
		smgr.ReportAchievement(7,(double)hit_cnt / 100000 * 100.0);
		smgr.ReportAchievement(8,(double)hit_cnt / 7200000000.0 * 100.0);
		// The cast makes the division floating point, so 37 plays report 37 rather than 0.
		smgr.ReportAchievement(9,(double)mPlayCount / 100 * 100.0);
		if( full_combo ){
			smgr.ReportAchievement(10,100.0);
		}
		// The leaderboard receives the running total across all plays, not this play's score.
		smgr.ReportLeaderBoard(mTotalScore);
	}
	
	/// <summary>
	/// Creates the music record on first use; the difficulty record then keeps the higher score and
	/// counts a clear when clear is true.
	/// </summary>
	public void SetMusicScore(int _id,int _dif,int _score,bool clear)
	{
		var music = __FindMusicScore(_id);
		
		if( music == null ){
			music = new MOB_SaveDataUserMusicScore(_id);
			mMusicScores.Add( music );
		}
		music.SetScore( _dif , _score, clear );
	}
	
	/// <summary>
	/// Returns 0 when either the music or the difficulty has no record.
	/// </summary>
	public int GetMusicScore(int _id, int _dif)
	{
		var music = __FindMusicScore(_id);
		if( music == null ){
			return 0;
		}
		return music.GetScore( _dif );
	}
	
	public int GetMusicClearCnt(int _id, int _dif)
	{
		var music = __FindMusicScore(_id);
		if( music == null ){
			return 0;
		}
		return music.GetClearCnt( _dif );
	}
	
}

//! Save Data  for  User's  Music  .
public class MOB_SaveDataUserMusicScore
{
	public int id;
	/// <summary>
	/// SetScore adds an entry only when none exists for that difficulty, so it keeps one entry per
	/// difficulty.
	/// </summary>
	public List<MusicDifficultyScore> difficulty_scores = new List<MusicDifficultyScore>();
	
	public class MusicDifficultyScore
	{
		public int difficulty;
		public int score;
		public int clear_cnt;
	}
	
	/// <summary>
	/// Parameterless constructor, which JsonMapper.ToObject uses when it rebuilds saved records.
	/// </summary>
	public MOB_SaveDataUserMusicScore() {}
	
	public MOB_SaveDataUserMusicScore(int _id) { id=_id; }
	
	public int GetId() { return id; }
	public int GetScore(int _dif) { 
		MusicDifficultyScore score = __FindMusicDifficultyScore(_dif);
		if( score == null ) return 0;
		return score.score; 
	}
	public int GetClearCnt(int _dif) { 
		MusicDifficultyScore score = __FindMusicDifficultyScore(_dif);
		if( score == null ) return 0;
		return score.clear_cnt; 
	}
	
	public void SetScore(int _dif , int _score , bool clear) {
		MusicDifficultyScore score = __FindMusicDifficultyScore(_dif);
		if( score == null ){
			score = new MusicDifficultyScore();
			score.difficulty = _dif;
			difficulty_scores.Add(score);
		}
		// Keeps only the best score: a lower or equal score leaves it unchanged, so the zero-score
		// seeding during setup never overwrites real data.
		if( score.score < _score ){
			score.score = _score;
		}
		// The clear count grows on every cleared play, whether or not the score improved.
		if( clear ){
			score.clear_cnt = score.clear_cnt + 1;
		}
	}
	
	private MusicDifficultyScore __FindMusicDifficultyScore(int dif){
		return difficulty_scores.Find(tmp=>tmp.difficulty == dif);
	}
}

//! UserDataを扱うクラス
public class MOB_UserData : OBMEREX_SingletonMonoBehaviour<MOB_UserData>
{
	/// <summary>
	/// Null until SetupCurrentUserSaveData runs; afterwards it points into mUserDatas, so changes
	/// made through it are written by SaveUserDatas.
	/// </summary>
	private MOB_SaveDataUser mpCurrentUserData;
	/// <summary>
	/// Set by CheckDataError during loading and read through IsErrorData.
	/// </summary>
	private bool mDataError = false;
	private MOB_SaveDataSystem mSystemData = new MOB_SaveDataSystem();
	private List<MOB_SaveDataUser> mUserDatas = new List<MOB_SaveDataUser>();
	/// <summary>
	/// Player-pref keys under which the system data and the user list are stored.
	/// </summary>
	private string mSystemDataStr = "mSystemData";
	private string mUserDatasStr = "mUserDatas";
	private MOB_UserDataMusicList mMusicList = new MOB_UserDataMusicList();
	/// <summary>
	/// Epoch reference for GetNowUnixTime.
	/// </summary>
	private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0); 
	
	//! BGMOPtionの取得
	public bool GetOptionBGM() { return mSystemData.GetOptionBGM(); }
	//! BGMOption設定
	public void SetOptionBGM(bool flag){ mSystemData.SetOptionBGM(flag); SaveSystemData(); }
	//! SEOPtionの取得
	public bool GetOptionSE() { return mSystemData.GetOptionSE(); }
	//! SEOption設定
	public void SetOptionSE(bool flag){ mSystemData.SetOptionSE(flag); SaveSystemData(); }

	//! データエラーフラグ
	public bool IsErrorData() { return mDataError; }
	//! データエラーフラグセット
	public void SetDataError(bool flag) {mDataError = flag;}
	
	
	//! 現在のユーザーデータをセット
	/*!
		@param Google PlayのgameCenter ID　指定ない場合はnull
	*/
	public void SetupCurrentUserSaveData(string gcid=null) {
	
		// The user must be chosen first, because the music list reads that user's score records,
		// which setup has filled for every listed music.
		this._SetupCurrentUserSaveData(gcid);
		mMusicList.Initialize(mpCurrentUserData.GetMusicScores() , mSystemData );
	}
	
	//! 現在のキャラID取得
	public int GetCharaID(){ return mpCurrentUserData.GetCharaID(); }
	//! 現在のキャラをセットし保存する
	public void SetCharaID(int id){ mpCurrentUserData.SetCharaID(id); SaveUserDatas(); }
				
	//! 次々スコアをまとめて更新して保存する
	public void RegistScore(int _id , MOB_GAME_DEFINE.MUSIC_DIFFICULTY _dif , int _score ,int _hit_cnt, bool clear , bool full_combo)
	{
		// The difficulty is passed as its int value, 0 to 3, which also keys the difficulty
		// records.
		mpCurrentUserData.RegistScore(_id,(int)_dif,_score,_hit_cnt,clear,full_combo);
		SaveUserDatas();
	}
	
	//! 楽曲リスト取得
	public List<MOB_UserDataMusic> GetMusicList() { return mMusicList.GetList(); }
	//! 楽曲リスト取得
	public MOB_UserDataMusic GetMusicList(int music_id) { return mMusicList.GetList().Find(tmp=>tmp.GetParam().music_id==music_id); }


	/// <summary>
	/// Encryption keys are assigned before any read, because both loads go through the encrypted
	/// prefs.
	/// </summary>
	protected override void Initialize()
	{
		OBMEREX_EncryptedPlayerPrefs.keys = new string[] { "KEY_PLACEHOLDER_1", "KEY_PLACEHOLDER_2", "KEY_PLACEHOLDER_3", "KEY_PLACEHOLDER_4", "KEY_PLACEHOLDER_5" };
		
		// System data loads before user data; if it fails, CheckDataError wipes all prefs, so the
		// user-data key is then absent and the user list stays empty.
		LoadSystemData();
		LoadUserDatas();
	}
	
	//! システムデータ読み込み
	private void LoadSystemData()
	{
		if( OBMEREX_EncryptedPlayerPrefs.HasKey(mSystemDataStr) ){
			string str = OBMEREX_EncryptedPlayerPrefs.GetString(mSystemDataStr);
			// An empty stored string counts as altered data: prefs are wiped and the defaults are
			// kept.
			if( this.CheckDataError( str , "Error : SystemData Alteration!!" ) ) return;  //! 改ざんを許さない. 
			mSystemData = JsonMapper.ToObject<MOB_SaveDataSystem>( str );
		}
	}
	
	//! システムデータ保存
	private void SaveSystemData()
	{
		// Serializes the whole system object and flushes to disk at once, so each option toggle
		// persists immediately.
		OBMEREX_EncryptedPlayerPrefs.SetString(mSystemDataStr , JsonMapper.ToJson(mSystemData) );
		PlayerPrefs.Save();
	}
				
	//! ユーザーデータ群読み込み
	private void LoadUserDatas()
	{
		if( OBMEREX_EncryptedPlayerPrefs.HasKey(mUserDatasStr) ){
			string str = OBMEREX_EncryptedPlayerPrefs.GetString(mUserDatasStr);
			if( this.CheckDataError( str , "Error : UserData Alteration!!" ) ) return;  //! 改ざんを許さない. 
			// Replaces the in-memory list entirely with the deserialized one.
			mUserDatas = JsonMapper.ToObject<List<MOB_SaveDataUser>>( str );
		}
	}
	
	//! ユーザーデータ群保存
	private void SaveUserDatas()
	{
		// Writes the full user list, not just the current user.
		OBMEREX_EncryptedPlayerPrefs.SetString(mUserDatasStr , JsonMapper.ToJson(mUserDatas) );
		PlayerPrefs.Save();
	}

	//! 現在のユーザーデータをセット
	private void _SetupCurrentUserSaveData(string gcid=null)
	{
		// Guarantees at least one user, so mUserDatas[0] below exists.
		if( mUserDatas.Count <= 0 ){ 
			CreateNewUser();
		}
		
		if( mUserDatas.Count == 1 ) {
			mpCurrentUserData = mUserDatas[0];
		}else{
			// Picks the user with the latest login; on ties the earlier one in the list wins,
			// since only a strictly greater time replaces it.
			mpCurrentUserData = mUserDatas[0];
			foreach(MOB_SaveDataUser data in mUserDatas){
				if( mpCurrentUserData.GetLastLoginTime() < data.GetLastLoginTime() ){
					mpCurrentUserData = data; 
				}
			}
		}
		
		if( mpCurrentUserData == null ){
			Debug.LogError(" Error . mpCurrentUserData == null ");
		}else{
			
			//! LocalIDをGCIDに置き換える処理
			if( gcid != null ){
				// A user already bound to this ID takes priority over the most recent login.
				var data = mUserDatas.Find(c=>(gcid.Equals(c.GetGCID()))); 
				if( data != null ){
					mpCurrentUserData = data; 
				}else{
					string local_gcid = mpCurrentUserData.GetGCID();
					// If the chosen user already carries a different ID, a fresh user is created
					// for the new ID; an unbound local user is adopted and bound instead. So the
					// first sign-in upgrades the local record, while a second account gets its own
					// record.
					if( !string.IsNullOrEmpty(local_gcid) ){
						mpCurrentUserData = CreateNewUser();
					}
					mpCurrentUserData.SetGCID(gcid); 
					this.LOG(" GameCenterID Add ");
				}
				if( mpCurrentUserData == null ){
					Debug.LogError(" Error . mpCurrentUserData == null ");
				}
			}
			
			// Stamped on every setup, so this user wins the latest-login pick next time.
			mpCurrentUserData.SetLastLoginTime( MOB_UserData.GetNowUnixTime() );
			
			//他のInitializeより先に必ずすべての楽曲について初期化だけはしておく
			List<MOB_List_Music> music_param_list = MOB_ParamManager.Instance.GetMusic();
			// Seeds records only for musics the user has no record for; a music with any record is
			// left alone, even if some difficulties lack entries.
			foreach( MOB_List_Music m in music_param_list ){
				var music_score = mpCurrentUserData.__FindMusicScore(m.music_id);
				if( music_score == null ){
					// Loops over difficulties 0 to 3, since MAX is 4.
					for( int j = 0 ; j < (int)MOB_GAME_DEFINE.MUSIC_DIFFICULTY.MAX ; j++ ){
						mpCurrentUserData.SetMusicScore(m.music_id,j,0,false);//難易度毎に初期化
					}
				}
			}
			// Saves so the new login time, any new user and the seeded records persist.
			SaveUserDatas();
		}
	}
	
	/// <summary>
	/// Appends a blank user with no GCID and login time 0, and returns it.
	/// </summary>
	private MOB_SaveDataUser CreateNewUser()
	{
		var data = new MOB_SaveDataUser();
		mUserDatas.Add( data );
		this.LOG(" CreateNewUser()");
		return data;
	}
	
	private void LOG(string txt){
		Debug.Log(" ************** " + txt);
	}
	
	/// <summary>
	/// When the loaded string is null or empty, wipes all player prefs and returns true; otherwise
	/// it clears the error flag and returns false.
	/// </summary>
	private bool CheckDataError(string _str , string _errorMsg)
	{
		mDataError = false;
		if( String.IsNullOrEmpty( _str ) ) { 
			Debug.LogWarning(_errorMsg);
			PlayerPrefs.DeleteAll(); 
			mDataError = true; 
		}
		return mDataError;
	}
	
	/// <summary>
	/// Debug panel that shows the saved JSON and the music state, with buttons that change and save
	/// data.
	/// </summary>
	protected override void OnDebugGUI()
	{
		int lHeight = 22;
		int sHeight = 64;
GUILayout.Box(string.Empty, GUILayout.Height(sHeight));
GUI.color = Color.white;
GUILayout.BeginHorizontal();
string systemSaveData = JsonMapper.ToJson(mSystemData);
GUILayout.Box(systemSaveData, GUILayout.Height(sHeight));

bool bgm = GetOptionBGM();
if (GUILayout.Button("BGM[" + bgm.ToString () + "]"
,
 GUILayout.Height(sHeight)
))
{
    // Goes through SetOptionBGM, so toggling also saves.
    SetOptionBGM(!bgm);
}
bool se = GetOptionSE();
if (GUILayout.Button("SE[" + se.ToString () + "]"
,
 GUILayout.Height(sHeight)
))
{
    SetOptionSE(!se);
}
GUILayout.EndHorizontal();

GUI.color = new Color(0.8f,1.0f,0.8f,1.0f);
foreach( MOB_SaveDataUser savedataUser in mUserDatas )
{
	GUILayout.BeginHorizontal();
	GUILayout.Box(JsonMapper.ToJson(savedataUser), GUILayout.Height(lHeight));
	GUILayout.EndHorizontal();
}

 	List<MOB_UserDataMusic> music_list = this.GetMusicList();
	foreach( MOB_UserDataMusic userdataMusic in music_list )
	{
		MOB_List_Music music_param = userdataMusic.GetParam();
		MOB_SaveDataUserMusicScore save_data = userdataMusic.GetSaveData();
		
		GUI.color = new Color(0.8f,0.8f,1.0f,1.0f);
		GUILayout.Box( JsonMapper.ToJson(music_param ) , GUILayout.Height(lHeight) );
		GUI.color = new Color(1.0f,0.8f,1.0f,1.0f);
		GUILayout.Box( JsonMapper.ToJson(save_data ) , GUILayout.Height(lHeight) );
		GUI.color = new Color(0.8f,1.0f,1.0f,1.0f);
		GUILayout.Box( "IsStoreContent=" + userdataMusic.IsStoreContent() + " : IsUnlocked=" + userdataMusic.IsUnlocked() , GUILayout.Height(lHeight) );
	}

	if( mpCurrentUserData != null ){
		string info = "";
		info = info + "TotalScore[" + mpCurrentUserData.GetTotalScore() + "]";
		info = info + "PlayCount[" + mpCurrentUserData.GetPlayCount() + "]";
		info = info + "HitCount[" + mpCurrentUserData.GetHitCount() + "]";
		GUILayout.Box( info , GUILayout.Height(lHeight) );
	}
	if(GUILayout.Button("RegistScore"
		,
		 GUILayout.Height(sHeight)
	))
	{
		// Registers a fixed test result for music 1 on EASY, which updates scores, reports
		// achievements and saves.
		this.RegistScore(1,MOB_GAME_DEFINE.MUSIC_DIFFICULTY.EASY,4,3,true,false);
	}

	if(GUILayout.Button(" ************ Delete All SaveData *********** "
		,
		 GUILayout.Height(sHeight)
	))
	{
		// Clears only the stored prefs; the in-memory data stays and is written back on the next
		// save.
		PlayerPrefs.DeleteAll();
	}

	}
	   
	//! unix時刻を取得. 1970年からの秒数
	public static int GetNowUnixTime()
	{
		// Counts seconds since the Unix epoch in UTC; the int cast drops the fraction.
		DateTime nowTime = DateTime.Now.ToUniversalTime();
		return (int)nowTime.Subtract(MOB_UserData.UNIX_EPOCH).TotalSeconds; 
	}
}

//! インゲーム用の楽曲リストを扱いそう
public class MOB_UserDataMusicList
{
	/// <summary>
	/// Rebuilt on each Initialize; entries follow the order of the parameter list.
	/// </summary>
	private List<MOB_UserDataMusic> m_List = new List<MOB_UserDataMusic>();
	
	public void Initialize(List<MOB_SaveDataUserMusicScore> music_scores, MOB_SaveDataSystem system_data )
	{
		m_List = new List<MOB_UserDataMusic>();
		
		List<MOB_List_Music> music_param_list = MOB_ParamManager.Instance.GetMusic();
		foreach( MOB_List_Music param in music_param_list ){
			MOB_SaveDataUserMusicScore music_score = music_scores.Find(c=>c.GetId()==param.music_id); 
			// A music with no save record is logged and left out, so the list can be shorter than
			// the parameter list.
			if( music_score == null ){
				Debug.LogError("   ********** Error . SaveDataMusic null . param.music_id =" + param.music_id);
				continue;
			}
			MOB_UserDataMusic userdata_music = new MOB_UserDataMusic(music_score , param , system_data ); 
			m_List.Add( userdata_music );
		}
	}
	
	public List<MOB_UserDataMusic> GetList() { return m_List; }
}

//! 楽曲毎のユーザー情報 単独
public class MOB_UserDataMusic
{
	private MOB_SaveDataUserMusicScore mp_SaveData;						//! 楽曲毎のデフォルトのスコアデータ
	private MOB_List_Music mp_Param;									//! to save memory ,keep point

	//! constructor
	public MOB_UserDataMusic(MOB_SaveDataUserMusicScore _music_score , MOB_List_Music _param, MOB_SaveDataSystem _system_data )
	{
		mp_SaveData = _music_score;
		mp_Param = _param;
	}
	
	public MOB_SaveDataUserMusicScore GetSaveData(){ return mp_SaveData; }
	
	public MOB_List_Music GetParam(){ return mp_Param; }
	
	//! 課金課題対象?
	public bool IsStoreContent() {
		// Any positive unlock content ID marks the music as purchasable content.
		return ( mp_Param.unlock_content_id > 0 );
	}
	
	//! 使用可能化
	public bool IsUnlocked() {
	
		// Free content is unlocked by default; purchasable content uses the unlocked flag of the
		// matching product.
		bool unlock = true;
		if( mp_Param.unlock_content_id > 0 ){
			List<MOB_InAppPurchaseManager.ProductData> data_list = MOB_InAppPurchaseManager.Instance.GetProductList();
			MOB_InAppPurchaseManager.ProductData product_data = data_list.Find(c=>c.unlock_content_id==mp_Param.unlock_content_id);
			// When no product matches, Find yields the default value and the music stays unlocked.
			if( product_data == default(MOB_InAppPurchaseManager.ProductData) ){				// 課金フラグが取れないよ
				Debug.Log( "ProductData = null . unlock_content_id  = " + mp_Param.unlock_content_id );
			}else{
				unlock = product_data.unlocked;
			}
		}
		
		return unlock;
	}
}
