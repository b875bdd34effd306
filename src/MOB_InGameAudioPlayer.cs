/*
 * Plays the in-game music as a stage track followed by a goal track, and keeps a play-time clock
 * that runs on real time but is re-anchored to the audio position. PlayBGM starts the stage track
 * and anchors the clock. Each frame, Update advances the clock, switches to the goal track when
 * the stage track stops, and sets the state to Stop when the goal track ends. The clock counts
 * across both tracks, so GetBGMLength (stage plus goal length) is its full range. Sound effects go
 * through the same audio manager.
 */
using UnityEngine;



public class MOB_InGameAudioPlayer : MonoBehaviour
{
	#region variable



	private float             m_bgmPlayStartTime;
	private float             m_bgmPlayStartOffset;
	/// <summary>
	/// Last computed play time in seconds. It stays at its final value once the state is Stop,
	/// because Update no longer advances it.
	/// </summary>
	private float             m_playTime;
	private OBMEREX_AudioObject   m_bgm;
	private BGMState          m_bgmState;


	#endregion



	#region function



	public void PlayBGM()
	{
		m_bgmState = BGMState.StagePlaying;
		m_bgm      = OBMEREX_AudioManager.PlayMusic( "InGame_BGM" );
		SyncPlayTime();
	}


	public void StopBGM()
	{
		m_bgmState = BGMState.Stop;
		OBMEREX_AudioManager.StopMusic( 0.0f );
	}


	public float GetStageBGMLength()
	{
		//ステージBGMの長さを取る時のみ
		float returnValue = 0.0f;
		AudioItem item    = AudioController.GetAudioItem( "InGame_BGM" );
		// Only the first sub-item's clip is measured, and an item with no sub-items gives 0.
		if ( item.subItems.Length > 0 )
		{
			returnValue = item.subItems[0].Clip.length;
		}
		
		return returnValue;
	}


	public float GetBGMLength()
	{
		float returnValue = GetStageBGMLength();
		AudioItem item    = AudioController.GetAudioItem( "InGame_Goal" );
		if ( item.subItems.Length > 0 )
		{
			returnValue += item.subItems[0].Clip.length;
		}

		return returnValue;
	}


	public float GetBGMPlayTime()
	{
		return m_playTime;
	}


	public bool IsBGMPlaying()
	{
		return ( m_bgmState != BGMState.Stop );
	}


	public void PlayMobHitSE( float a_delay )
	{
		OBMEREX_AudioManager.Play( "InGame_Hit", 1.0f, a_delay );
	}


	public void PlayHandTapSE( float a_delay )
	{
		OBMEREX_AudioManager.Play( "InGame_Hit_Hand", 1.0f, a_delay );
	}


	public void PlayFinishPoseSE()
	{
		OBMEREX_AudioManager.Play( "InGame_Goal_Finish" );
	}


	/// <summary>
	/// Anchors the clock at the audio position and the current real time; play time then advances
	/// with real time. The goal track follows the stage track, so its position counts from the
	/// stage track's end.
	/// </summary>
	private void SyncPlayTime()
	{
		m_bgmPlayStartOffset = m_bgm.audioObject.audioTime;
		if ( m_bgmState == BGMState.GoalPlaying )
		{
			m_bgmPlayStartOffset += GetStageBGMLength();
		}
		m_bgmPlayStartTime   = Time.realtimeSinceStartup;
	}


	#endregion



	#region monobehaviour



	private void Update()
	{
		if ( m_bgmState != BGMState.Stop )
		{
			//音楽再生時間を同期
			m_playTime = m_bgmPlayStartOffset + Time.realtimeSinceStartup - m_bgmPlayStartTime;

			//BGM再生状態
			if ( m_bgmState == BGMState.StagePlaying )
			{
				//ステージBGM終了 → ゴールBGMへ移行
				if ( m_bgm.audioObject.IsPlaying() == false )
				{
					m_bgmState = BGMState.GoalPlaying;
					// The clock is not re-anchored here. It keeps running on real time, which
					// stays in step with the goal track because SyncPlayTime adds the stage length
					// in this state.
					m_bgm      = OBMEREX_AudioManager.PlayMusic( "InGame_Goal" );
				}

				//再生時間誤差調整
				else
				{
					float error = m_playTime - m_bgm.audioObject.audioTime;
					// Only a clock running ahead of the audio by 0.05 s or more is corrected. For
					// example, offset 10.0 with 2.5 s elapsed gives 12.5; with the audio at 12.44
					// the error is 0.06, so the clock is re-anchored.
					if ( error >= 0.05f )
					{
						SyncPlayTime();
					}
				}
			}

			//ゴールBGM終了 → 停止
			if ( ( m_bgmState == BGMState.GoalPlaying ) &&
			     ( m_bgm.audioObject.IsPlaying() == false ) )
			{
				m_bgmState = BGMState.Stop;
			}
		}
	}


	private void OnApplicationPause( bool a_isPause )
	{
		//アプリケーション復帰時は音楽再生時間を同期させる
		if ( ( a_isPause == false ) && ( IsBGMPlaying() == true ) )
		{
			SyncPlayTime();
		}
	}


	#endregion



	#region structure



	private enum BGMState
	{
		Stop,
		StagePlaying,
		GoalPlaying,
	}


	#endregion
}
