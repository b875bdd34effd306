// Stand-in for Google Play Games' PlayGamesPlatform: the sign-in and score service behind Social.Active; signs in the player env MOB_PLAYER_ID names.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform s_instance;

		public static bool DebugLogEnabled;

		/// <summary>Achievement id → last progress reported, for tests.</summary>
		public Dictionary<string, double> Progress = new Dictionary<string, double>();
		/// <summary>Leaderboard id → last score reported, for tests.</summary>
		public Dictionary<string, long> Scores = new Dictionary<string, long>();

		readonly PlayGamesLocalUser mUser;

		static PlayGamesPlatform()
		{
			Engine.Resetting += () => s_instance = null;
		}

		PlayGamesPlatform()
		{
			mUser = new PlayGamesLocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		/// <summary>Makes this platform the one Social calls go to.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return mUser; }
		}

		void Log(string text)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("[Play Games] " + text);
			}
		}

		/// <summary>Answers on a later frame: signed in as MOB_PLAYER_ID (read now); unset or empty: refused.</summary>
		public void Authenticate(ILocalUser user, Action<bool> callback, bool silent)
		{
			string player = Environment.GetEnvironmentVariable("MOB_PLAYER_ID");
			Log("Authenticate " + (string.IsNullOrEmpty(player) ? "(no player)" : player));
			Later.Do(() =>
			{
				mUser.SignIn(player);
				if (callback != null)
				{
					callback(mUser.authenticated);
				}
			});
		}

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			Authenticate(user, callback, false);
		}

		public void SignOut()
		{
			Log("SignOut");
			mUser.SignIn(null);
		}

		public bool IsAuthenticated()
		{
			return mUser.authenticated;
		}

		/// <summary>Remembers the progress while signed in; the callback gets whether it was taken.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = mUser.authenticated;
			if (ok)
			{
				Progress[achievementID] = progress;
			}
			Later.Do(() => callback?.Invoke(ok));
		}

		/// <summary>Remembers the score while signed in; the callback gets whether it was taken.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = mUser.authenticated;
			if (ok)
			{
				Scores[board] = score;
			}
			Later.Do(() => callback?.Invoke(ok));
		}

		/// <summary>Prints the achievements' progress, one line each.</summary>
		public void ShowAchievementsUI()
		{
			Debug.Log("achievements: " + Progress.Count);
			foreach (KeyValuePair<string, double> p in Progress)
			{
				Debug.Log("achievement " + p.Key + ": " + p.Value + "%");
			}
		}

		/// <summary>Prints the leaderboards' scores, one line each.</summary>
		public void ShowLeaderboardUI()
		{
			Debug.Log("leaderboards: " + Scores.Count);
			foreach (KeyValuePair<string, long> s in Scores)
			{
				Debug.Log("leaderboard " + s.Key + ": " + s.Value);
			}
		}
	}

	/// <summary>The signed-in player (id and name are the player id; empty while signed out).</summary>
	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform mPlatform;
		string mId = string.Empty;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
		{
			mPlatform = platform;
		}

		internal void SignIn(string player)
		{
			mId = player ?? string.Empty;
		}

		public bool authenticated
		{
			get { return mId.Length > 0; }
		}

		public string id
		{
			get { return mId; }
		}

		public string userName
		{
			get { return mId; }
		}

		public void Authenticate(Action<bool> callback)
		{
			mPlatform.Authenticate(this, callback, false);
		}
	}
}
