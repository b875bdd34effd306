/*
 * Plain data holders for audio playback. OBMEREX_AudioObject carries one sound's id, category,
 * priority, timing, marker and start and finish callbacks, plus an untyped slot.
 * OBMEREX_CategoryData groups a category's name, volume, play list and polyphony.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オーディオの総合管理クラス
/// </summary>
public class OBMEREX_AudioObject
{
	public string audioId;						//! オーディオのID
	public OBMEREX_AudioManager.Category category;	//! カテゴリ.
	public bool unloadAudioOnStop;				//! リソースの破棄フラグ.
	public int priority;						//! 再生する優先度.
	public float startPlayTime;					//! 再生を開始した時間
	public float prevTime;						//! 前回のオーディオ処理が行われた時間
	
	public AudioItem audioItem;					//! オーディオ情報のプレハブ
	public AudioObject audioObject;				//! Unity標準のオーディオオブジェクト
	
	public OBMEREX_QueMarker marker;				//! 再生を開始してから任意のタイミングで通知する
	
	private object param;						//! 任意の引数
	public OBMEREX_AudioManager.MarkerDelegate onStartMarker;		//!再生の開始
	public OBMEREX_AudioManager.MarkerDelegate onFinishMarker;		//!再生の終了

	/// オーディオオブジェクトのリセット.
	public void Clear()
	{
		// Only the id and the Unity object are reset. Category, priority, times, marker, callbacks
		// and the stored data keep their values.
		audioId		= string.Empty;
		audioObject	= null;
	}
	
	/// 任意の引数を取得
	public T GetData<T>() where T : class
	{
		// The as-cast returns null when the stored object is not a T, for example a string that
		// was stored and is then read as a List.
		return param as T;
	}
	
	/// 任意の引数を設定
	public void SetData<T>( T _t ) where T : class
	{
		 param = _t;
	}
}

/// <summary>
/// オーディオカテゴリデータ
/// </summary>
public class OBMEREX_CategoryData
{
	public OBMEREX_AudioManager.Category category;
	public string categoryName;
	public float volume;
	public List<OBMEREX_AudioObject> playList;
	public int polyphony;
}
