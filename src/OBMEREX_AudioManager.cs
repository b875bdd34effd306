using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// オーディオの総合管理クラス.
/// Plays through the audio toolkit's AudioController. Each category keeps a play list with its
/// volume and polyphony; music plays one at a time in the BGM category. A full category stops its
/// lowest-priority sound (the oldest of equals) for a sound of equal or higher priority, else the
/// new sound is refused. The start and finish markers and the que markers are sent from Update.
/// </summary>
public class OBMEREX_AudioManager : OBMEREX_SingletonMonoBehaviour<OBMEREX_AudioManager>
{

	/// <summary>
	/// オーディオカテゴリ.
	/// </summary>
	public enum Category
	{
		BGM,
		SE,
	}

	/// <summary>
	/// 再生の開始・終了・任意のタイミングの通知.
	/// </summary>
	public delegate void MarkerDelegate( OBMEREX_AudioObject audio );


	/// <summary>
	/// 音源データ (e.g. MOB_List_AudioData), set on the prefab.
	/// </summary>
	[SerializeField] private ScriptableObject	m_AudioData;

	[SerializeField] private float	m_VolumeBGM		= 1f;
	[SerializeField] private float	m_VolumeSE		= 1f;
	[SerializeField] private int	m_PolyphonySE	= 8;

	List< OBMEREX_CategoryData >	m_CategoryList;
	OBMEREX_AudioObject			m_Music;

	/// <summary>
	/// The volume asked for by each sound started silent, given back in Start.
	/// </summary>
	Dictionary< OBMEREX_AudioObject, float >	m_SilentVolume = new Dictionary<OBMEREX_AudioObject, float>();


	/// <summary>
	/// While true, sounds start at zero volume. Set at launch so nothing is heard before the
	/// manager's first frame; Start clears it and brings those sounds up to their volume.
	/// </summary>
	public bool PlayWithZeroVolume { get; set; }


	//---------------------------------------------------.
	/// <summary>
	/// Plays a sound effect.
	/// </summary>
	public static OBMEREX_AudioObject Play( string audioId ) { return Play( audioId, 1f, 0f, 0f ); }

	/// <summary>
	/// Plays a sound effect after delay seconds.
	/// </summary>
	public static OBMEREX_AudioObject Play( string audioId, float volume, float delay ) { return Play( audioId, volume, delay, 0f ); }

	/// <summary>
	/// Plays a sound effect after delay seconds, from startTime seconds into the clip.
	/// </summary>
	public static OBMEREX_AudioObject Play( string audioId, float volume, float delay, float startTime )
	{
		if( Instance == null ) return null;
		return Instance._Play( audioId, Category.SE, volume, delay, startTime );
	}

	/// <summary>
	/// Plays a music; the music playing is stopped first.
	/// </summary>
	public static OBMEREX_AudioObject PlayMusic( string audioId )
	{
		if( Instance == null ) return null;
		return Instance._PlayMusic( audioId );
	}

	/// <summary>
	/// Stops the music, fading out over fadeOut seconds (0: at once).
	/// </summary>
	public static void StopMusic( float fadeOut )
	{
		if( Instance == null ) return;
		Instance._StopMusic( fadeOut );
	}

	/// <summary>
	/// Is a sound of this id playing (or waiting for its delay).
	/// </summary>
	public static bool IsPlaying( string audioId )
	{
		if( Instance == null ) return false;
		return Instance._IsPlaying( audioId );
	}

	/// <summary>
	/// The audio data asset as T, null when none is set or it is another type.
	/// </summary>
	public T GetAudioData<T>() where T : ScriptableObject
	{
		return m_AudioData as T;
	}


	//---------------------------------------------------.
	protected override void Initialize()
	{
		m_CategoryList = new List<OBMEREX_CategoryData>();
		m_CategoryList.Add( CreateCategory( Category.BGM, m_VolumeBGM, 1 ) );
		m_CategoryList.Add( CreateCategory( Category.SE, m_VolumeSE, m_PolyphonySE ) );
	}

	//---------------------------------------------------.
	protected virtual void Start()
	{
		PlayWithZeroVolume = false;
		foreach( KeyValuePair< OBMEREX_AudioObject, float > silent in m_SilentVolume )
		{
			if( silent.Key.audioObject != null ) silent.Key.audioObject.volume = silent.Value;
		}
		m_SilentVolume.Clear();
	}

	//---------------------------------------------------.
	protected virtual void Update()
	{
		foreach( OBMEREX_CategoryData category in m_CategoryList )
		{
			// Walks a copy, since a marker may play or stop sounds.
			foreach( OBMEREX_AudioObject audio in category.playList.ToArray() )
			{
				UpdateAudio( category, audio );
			}
		}
	}

	//---------------------------------------------------.
	/// <summary>
	/// Makes the play data of an id, null when the audio controllers hold no such item.
	/// </summary>
	protected virtual OBMEREX_AudioObject CreateAudioData( string id )
	{
		AudioItem item = AudioController.GetAudioItem( id );
		if( item == null )
		{
			Debug.LogWarning( "AudioItem not found. id = " + id );
			return null;
		}

		OBMEREX_AudioObject audio = new OBMEREX_AudioObject();
		audio.audioId		= id;
		audio.audioItem		= item;
		audio.prevTime		= -1f;
		return audio;
	}


	// ---------------

	OBMEREX_CategoryData CreateCategory( Category category, float volume, int polyphony )
	{
		OBMEREX_CategoryData data = new OBMEREX_CategoryData();
		data.category		= category;
		data.categoryName	= category.ToString();
		data.volume			= volume;
		data.polyphony		= polyphony;
		data.playList		= new List<OBMEREX_AudioObject>();
		return data;
	}

	OBMEREX_CategoryData GetCategory( Category category )
	{
		return m_CategoryList.Find( c => c.category == category );
	}

	OBMEREX_AudioObject _Play( string audioId, Category category, float volume, float delay, float startTime )
	{
		if( string.IsNullOrEmpty( audioId ) ) return null;

		OBMEREX_AudioObject audio = CreateAudioData( audioId );
		if( audio == null ) return null;
		audio.category = category;

		OBMEREX_CategoryData data = GetCategory( category );
		if( !MakeRoom( data, audio.priority ) )
		{
			Debug.Log( "Audio refused, category full. id = " + audioId );
			return null;
		}

		float vol = volume * data.volume;
		audio.audioObject = AudioController.Play( audioId, ( PlayWithZeroVolume ) ? 0f : vol, delay, startTime );
		if( audio.audioObject == null ) return null;
		if( PlayWithZeroVolume ) m_SilentVolume[ audio ] = vol;

		audio.startPlayTime	= Time.time + delay;
		data.playList.Add( audio );
		return audio;
	}

	/// <summary>
	/// Frees a place in a full category, stopping its lowest-priority sound if that is not above
	/// the new one. False when no place can be made.
	/// </summary>
	bool MakeRoom( OBMEREX_CategoryData data, int priority )
	{
		if( data.playList.Count < data.polyphony ) return true;

		OBMEREX_AudioObject lowest = null;
		foreach( OBMEREX_AudioObject audio in data.playList )
		{
			if( lowest == null || audio.priority < lowest.priority ) lowest = audio;
		}
		if( lowest == null || lowest.priority > priority ) return false;

		StopAudio( data, lowest, 0f );
		return true;
	}

	OBMEREX_AudioObject _PlayMusic( string audioId )
	{
		// One music at a time: the one playing, or still fading out, stops at once.
		OBMEREX_CategoryData data = GetCategory( Category.BGM );
		foreach( OBMEREX_AudioObject audio in data.playList.ToArray() )
		{
			StopAudio( data, audio, 0f );
		}
		m_Music = _Play( audioId, Category.BGM, 1f, 0f, 0f );
		return m_Music;
	}

	void _StopMusic( float fadeOut )
	{
		if( m_Music == null ) return;

		if( fadeOut > 0f )
		{
			// Left in the play list until the fade ends; Update then sends its finish marker.
			m_Music.audioObject.Stop( fadeOut );
		}
		else
		{
			StopAudio( GetCategory( Category.BGM ), m_Music, 0f );
		}
		m_Music = null;
	}

	bool _IsPlaying( string audioId )
	{
		foreach( OBMEREX_CategoryData category in m_CategoryList )
		{
			foreach( OBMEREX_AudioObject audio in category.playList )
			{
				if( audio.audioId == audioId && IsAlive( audio ) ) return true;
			}
		}
		return false;
	}

	bool IsAlive( OBMEREX_AudioObject audio )
	{
		if( audio.audioObject == null ) return false;
		// Still waiting for its delay.
		if( Time.time < audio.startPlayTime ) return true;
		return audio.audioObject.IsPlaying();
	}

	void StopAudio( OBMEREX_CategoryData category, OBMEREX_AudioObject audio, float fadeOut )
	{
		if( audio.audioObject != null ) audio.audioObject.Stop( fadeOut );
		Finish( category, audio );
	}

	void UpdateAudio( OBMEREX_CategoryData category, OBMEREX_AudioObject audio )
	{
		if( !IsAlive( audio ) )
		{
			Finish( category, audio );
			return;
		}
		if( Time.time < audio.startPlayTime ) return;

		float now = audio.audioObject.audioTime;
		if( audio.prevTime < 0f )
		{
			// 再生の開始.
			if( audio.onStartMarker != null ) audio.onStartMarker( audio );
			audio.prevTime = 0f;
		}
		if( audio.marker != null ) audio.marker.Update( audio, audio.prevTime, now );
		audio.prevTime = now;
	}

	void Finish( OBMEREX_CategoryData category, OBMEREX_AudioObject audio )
	{
		if( !category.playList.Remove( audio ) ) return;
		if( audio == m_Music ) m_Music = null;

		if( audio.unloadAudioOnStop )
		{
			AudioController.UnloadAudioClip( audio.audioId );
		}
		// 再生の終了.
		if( audio.onFinishMarker != null ) audio.onFinishMarker( audio );
	}

}


/// <summary>
/// 再生を開始してから任意のタイミングで通知する.
/// Each time (seconds into the sound) is sent once, when the play time passes it.
/// </summary>
public class OBMEREX_QueMarker
{

	List< float >	m_Times = new List<float>();

	/// <summary>
	/// Called for each time passed.
	/// </summary>
	public OBMEREX_AudioManager.MarkerDelegate onMarker;


	/// <summary>
	/// Adds a time, in seconds from the start of the sound.
	/// </summary>
	public void AddTime( float time ) { m_Times.Add( time ); }

	/// <summary>
	/// Sends the markers between the previous and the current play time.
	/// </summary>
	public void Update( OBMEREX_AudioObject audio, float prevTime, float nowTime )
	{
		foreach( float time in m_Times )
		{
			if( time >= prevTime && time < nowTime && onMarker != null ) onMarker( audio );
		}
	}

}
