/*
 * Wraps the Social API, backed by PlayGamesPlatform, for sign-in, achievements and leaderboards,
 * and detects when the signed-in user changes. Initialize activates the platform. Authenticate
 * starts sign-in only when not signed in and no attempt is pending. HandleAuthenticated clears the
 * pending flag, shifts the latest login record into the previous one, and calls OnChangeUser when
 * the two differ. Report and show calls are skipped unless the local user is authenticated.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using System;


public class OBMEREX_SocialManager : OBMEREX_SingletonMonoBehaviour<OBMEREX_SocialManager>
{

	/// <summary>
	/// True from _Authenticate until HandleAuthenticated runs, so repeated Authenticate calls don't
	/// start a second attempt.
	/// </summary>
	bool m_authenticateing = false;

	LOGIN_INFO m_preLoginInfo = null;	// １つ前のログイン情報
	LOGIN_INFO m_LoginInfo = null;		// 最新のログイン情報

	public void Authenticate()
	{
		if( IsAuthenticated() )
		{
			return;
		}
		if( IsAuthenticateing() )
		{
			return;
		}

		_Authenticate();
	}



	public bool IsAuthenticated()
	{
		return Social.localUser.authenticated;
	}

	public bool IsAuthenticateing()
	{
		return m_authenticateing;
	}

	public string GetGameCenterId()
	{
		return Social.localUser.id;
	}

	public string GetGameCenterUserName()
	{
		return Social.localUser.userName;
	}

	public void SignOut()
	{
		_SignOut();
	}


	/// <summary>
	/// Subclass hook, called from HandleAuthenticated when IsChengeGCID reports a change; it does
	/// nothing here.
	/// </summary>
	protected virtual void OnChangeUser()
	{
	}


	// ====================


	protected override void Initialize ()
	{
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
	}


	// ====================

	void LOG(string txt)
	{
		Debug.Log(txt);
	}



	void _Authenticate()
	{
		m_authenticateing = true;
		PlayGamesPlatform.Instance.Authenticate( Social.localUser, HandleAuthenticated, false );
	}

	void HandleAuthenticated(bool success)
	{
		m_authenticateing = false;

		LOG( "*** HandleAuthenticated: success = " + success + ( success ? " : gcid = "+GetGameCenterId() : string.Empty ) );

		m_preLoginInfo = m_LoginInfo;
		m_LoginInfo = new LOGIN_INFO( success, GetGameCenterId() );

		if( IsChengeGCID() )
		{
			OnChangeUser();
			LOG( "    *** *** *** GameCenterID Changed" );
		}
	}

	/// <summary>
	/// The first login never counts as a change. A switch between success and failure does, between
	/// two successes only differing ids do, and two failures never do. Example: previous (true, A)
	/// and now (true, B) gives true; previous (false, A) and now (false, B) gives false.
	/// </summary>
	bool IsChengeGCID()
	{
		if( m_preLoginInfo == null )
		{
			return false;
		}

		if( m_preLoginInfo.succes != m_LoginInfo.succes )
		{
			return true;
		}

		if( m_preLoginInfo.succes && m_LoginInfo.succes )
		{
			if( !m_preLoginInfo.gcid.Equals( m_LoginInfo.gcid ) )
			{
				return true;
			}
		}

		return false;
	}


	void _SignOut()
	{
		PlayGamesPlatform pp = (PlayGamesPlatform)Social.Active;
		pp.SignOut();
	}



	public void ReportProgress( string achievementId , double progress )
	{
		if ( IsAuthenticated() && progress > 0 )
		{
			// Zero or negative progress is not sent, and larger values are clamped, so 150 is sent
			// as 100.
			if( progress > 100 ) progress = 100;
			Social.ReportProgress( achievementId, progress, HandleProgressReported );
		}
	}

	void HandleProgressReported( bool success )
	{
		LOG( "*** HandleProgressReported: success = " + success );
	}

	public void ShowAchievements()
	{
		if( IsAuthenticated() )
		{
			Social.ShowAchievementsUI();
		}
	}


	public void ResetAllAchievements()
	{
		if( IsAuthenticated() )
		{
		}
	}

	private void Callback_ResetAllAchievements(bool success)
	{
		LOG( "*** Callback_ResetAllAchievements: success = " + success );
	}




	// リーダーボード

	public void ReportScore( string leaderboardId , long score )
	{
		if ( IsAuthenticated() ) 
		{
			Social.ReportScore( score , leaderboardId, HandleScoreReported );
		}
	}

	public void HandleScoreReported(bool success)
	{
		LOG( "*** HandleScoreReported: success = " + success );
	}

	public void ShowLeaderboard()
	{
		if( IsAuthenticated() ) 
		{
			Social.ShowLeaderboardUI();
		}
	}



	// -----

	class LOGIN_INFO
	{
		public bool succes;
		public string gcid;

		public LOGIN_INFO(bool _succes , string _gcid)
		{
			succes = _succes;
			gcid = _gcid;
		}
	}
}
