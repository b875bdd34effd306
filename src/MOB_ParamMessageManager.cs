/*
 * Singleton that loads six message sheets and answers text lookups by sheet, key and language.
 * Initialize registers the loaders and reads them; Read then passes every row's key and its three
 * texts to the loader through SetHashtable. OnChangeLanguage calls SetText on each loader.
 * GetMessage takes the current language from MOB_MainSystem and dispatches on SHEET to the
 * matching loader's GetText. On a miss it retries once with a trailing control character removed,
 * and it returns string.Empty if the text is still not found. GetMessageTable returns a sheet's
 * whole table for the current language.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// パラメーターの文章管理 詳細化クラス.
/// </summary>
public class MOB_ParamMessageManager : OBMEREX_SingletonMonoBehaviour< MOB_ParamMessageManager >
{
    //==============================
    // public定義.
    //==============================
	/// <summary>
	/// パラメーター名(シート名).
	/// </summary>
	public enum SHEET
	{
		/// <summary>
		/// NONE maps to no loader, so __GetMessage_ returns string.Empty and GetMessageTable
		/// returns null for it.
		/// </summary>
		NONE,
        SYSTEM,
        PARAM_NAME,
        BALLOON,
        MUSIC_INFO,
        IN_GAME,
        HOW_TO_PLAY
	}

    //==============================
    // private定義.
    //==============================
	//ロードしたパラメータを集合させておくモノ.
	private HashSet< OBMEREX_IParam_Loader >	mLoadParam	=	new HashSet< OBMEREX_IParam_Loader >( );

	//System Parameters.
	private OBMEREX_List_Message_Loader< MOB_List_MessageSystem >	mSystem	=	new OBMEREX_List_Message_Loader< MOB_List_MessageSystem >( "MOB_List_MessageSystem" );

	//ParamName Parameters.
	private OBMEREX_List_Message_Loader< MOB_List_MessageParamName >	mParamName	=	new OBMEREX_List_Message_Loader< MOB_List_MessageParamName >( "MOB_List_MessageParamName" );

	//Balloon Parameters.
	private OBMEREX_List_Message_Loader< MOB_List_MessageBalloon >	mBalloon	=	new OBMEREX_List_Message_Loader< MOB_List_MessageBalloon >( "MOB_List_MessageBalloon" );

	//MusicInfo Parameters.
	private OBMEREX_List_Message_Loader< MOB_List_MessageMusicInfo >	mMusicInfo	=	new OBMEREX_List_Message_Loader< MOB_List_MessageMusicInfo >( "MOB_List_MessageMusicInfo" );

    //InGame Parameters.
    private OBMEREX_List_Message_Loader<MOB_List_MessageInGame> mInGame = new OBMEREX_List_Message_Loader<MOB_List_MessageInGame>("MOB_List_MessageInGame");

	//HowToPlay Parameters.
	private OBMEREX_List_Message_Loader< MOB_List_MessageHowToPlay >	mHowToPlay	=	new OBMEREX_List_Message_Loader< MOB_List_MessageHowToPlay >( "MOB_List_MessageHowToPlay" );

	//--------------------------------------------------------------------------
	// "fileName"と一致するファイル名のExcelParamクラスのインスタンスを返す.
	//--------------------------------------------------------------------------
	public OBMEREX_IParam_Loader	GetParam( string fileName )
	{
		// Gives null when no registered loader has this file name.
		return mLoadParam.FirstOrDefault( c => c.GetFileName() == fileName );
	}

	//--------------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------------
	protected override void Initialize()
	{
		//Loadクラスを生成し登録する.
		Add( );
		//Paramの読み込み.
		Read( );
		//言語の反映.
		OnChangeLanguage( );
	}

	//--------------------------------------------------------------------------
	// ファイル数だけLoadクラスを生成し登録する.
	//--------------------------------------------------------------------------
	private void Add()
	{
		//Loadクラスを生成し登録する.
		mLoadParam.Add( mSystem );
		mLoadParam.Add( mParamName );
		mLoadParam.Add( mBalloon );
		mLoadParam.Add( mMusicInfo );
        mLoadParam.Add( mInGame );
		mLoadParam.Add( mHowToPlay );
	}

	//--------------------------------------------------------------------------
	// 登録済みExcelParamクラス全ての読み込み処理.
	//--------------------------------------------------------------------------
	private void Read()
	{
		// Every loader must be read before the ForEach passes below, because they walk the
		// mParamList that Read fills.
		foreach( OBMEREX_IParam_Loader param in mLoadParam )
		{
			param.Read( );
		}

		//System 文章情報を Dictionary に登録する.
        mSystem.mParamList.ForEach( param =>
        {
			// Each row is handed to its loader through SetHashtable, keyed by param.key with the
			// three texts alongside, and GetText later looks keys up against these entries.
			mSystem.SetHashtable( param.key, param.name_jp, param.name_en, param.name_ot );
        } );

		//Parameter名 文章情報を Dictionary に登録する.
        mParamName.mParamList.ForEach( param =>
		{
			mParamName.SetHashtable( param.key, param.name_jp, param.name_en, param.name_ot );
		} );

		//Balloon 文章情報を Dictionary に登録する.
        mBalloon.mParamList.ForEach( param =>
        {
			mBalloon.SetHashtable( param.key, param.name_jp, param.name_en, param.name_ot );
        } );

		//MusicInfo 文章情報を Dictionary に登録する.
        mMusicInfo.mParamList.ForEach( param =>
        {
			mMusicInfo.SetHashtable( param.key, param.name_jp, param.name_en, param.name_ot );
        } );

        //InGame 文章情報を Dictionary に登録する.
        mInGame.mParamList.ForEach(param =>
        {
            mInGame.SetHashtable(param.key, param.name_jp, param.name_en, param.name_ot);
        });

		//HowToPlay 文章情報を Dictionary に登録する.
        mHowToPlay.mParamList.ForEach( param =>
        {
			mHowToPlay.SetHashtable( param.key, param.name_jp, param.name_en, param.name_ot );
        } );
	}

	//--------------------------------------------------------------------------
	// 現在の言語を反映する.
	//--------------------------------------------------------------------------
	public void OnChangeLanguage( )
	{
		foreach( OBMEREX_IParam_Loader param in mLoadParam )
		{
			param.SetText( );
		}
	}

	//--------------------------------------------------------------------------
	// 現在の言語をシートを愛するキーから文章を取得する.
	// 例:SYSTEM		"_TXT_SYS_03"	"決定"
	//--------------------------------------------------------------------------
	public string	GetMessage( SHEET sheet, string key )
	{
        // The language is read on every call, so a language change takes effect without rebuilding
        // anything here.
        SystemLanguage  eLanguage   =   MOB_MainSystem.Instance.GetLanguage( );
        return  GetMessage( eLanguage, sheet, key );
	}

	//--------------------------------------------------------------------------
	// 指定した言語の文章を取得する.
	//--------------------------------------------------------------------------
	public string	GetMessage( SystemLanguage _Language, SHEET sheet, string key )
	{
		// A count of 2 gives one retry, which drops a trailing control character from the key.
		return	_GetMessage( _Language, sheet, key, 2 );
	}

	//--------------------------------------------------------------------------
	// シートを愛するキーから文章を取得する.
	// あるキーが見つからない場合は、key 末尾の禁則文字を削除して、
	// キーが見つかる or count 文字数を超えるまで再帰実行する.
	//--------------------------------------------------------------------------
	private string	_GetMessage( SystemLanguage _Language, SHEET sheet, string key, int count )
	{
		string	ret	=	string.Empty;

		// Trace with count 2: the first miss on "KEY\r" strips the "\r" and recurses with count 1.
		// A second miss recurses with 0 and ends here with the "is not found" warning.
		if( count < 1 )
		{
			Debug.LogWarning( sheet + " : " + key + ".is not found" );
			return	string.Empty;
		}
		// This also catches a key that was a single control character, because stripping that
		// character leaves an empty string.
		if( string.IsNullOrEmpty( key ) )
		{
			Debug.LogWarning( sheet + " : " + key + ".is empty" );
			return	string.Empty;
		}
		ret	=	__GetMessage_( _Language, sheet, key );
		// A null or empty text from the loader counts as a miss, so an empty cell in the sheet
		// also leads to the retry and the warning.
		if( !string.IsNullOrEmpty( ret ) )
		{
			return	ret;
		}

		//禁則文字削除
		char last_char = key[ key.Length - 1 ];
		// When the last character is not a control character the key is unchanged, so the retry
		// repeats the same lookup before giving up.
		if( char.IsControl( last_char ) )
		{
			key = key.Remove( key.Length - 1, 1 );
		}
		// The assignment inside the argument only passes count minus one; the local value is not
		// used afterwards.
		return _GetMessage( _Language, sheet, key, count = count - 1 );
	}

	//--------------------------------------------------------------------------
	// ハッシュテーブルから文字列を検索する.
	//--------------------------------------------------------------------------
	private string	__GetMessage_( SystemLanguage _Language, SHEET sheet, string key )
	{
		string	ret	=	string.Empty;

		// Any sheet without a case below, such as NONE, leaves ret as string.Empty.
		switch( sheet )
		{
		case SHEET.SYSTEM:
			ret =	mSystem.GetText(_Language, key );
			break;
		case SHEET.PARAM_NAME:
			ret =	mParamName.GetText(_Language, key );
			break;
		case SHEET.BALLOON:
			ret =	mBalloon.GetText(_Language, key );
			break;
		case SHEET.MUSIC_INFO:
			ret =	mMusicInfo.GetText(_Language, key );
			break;
		case SHEET.IN_GAME:
			ret =	mInGame.GetText(_Language, key );
			break;
		case SHEET.HOW_TO_PLAY:
			ret =	mHowToPlay.GetText(_Language, key );
			break;
		}

		return	ret;
	}

	//--------------------------------------------------------------------------
	// 現在の言語を指定したシートのハッシュテーブルを返す.
	//--------------------------------------------------------------------------
	public Hashtable	GetMessageTable( SHEET sheet  )
	{
        SystemLanguage  eLanguage   =   MOB_MainSystem.Instance.GetLanguage( );

		// Stays null for a sheet without a case below, such as NONE.
		Hashtable	ret	=	null;

		switch( sheet )
		{
		case SHEET.SYSTEM:
			ret =	mSystem.GetTextTable(eLanguage );
			break;
		case SHEET.PARAM_NAME:
			ret =	mParamName.GetTextTable(eLanguage );
			break;
		case SHEET.BALLOON:
			ret =	mBalloon.GetTextTable(eLanguage );
			break;
		case SHEET.MUSIC_INFO:
			ret =	mMusicInfo.GetTextTable(eLanguage );
			break;
		case SHEET.IN_GAME:
			ret =	mInGame.GetTextTable(eLanguage );
			break;
		case SHEET.HOW_TO_PLAY:
			ret =	mHowToPlay.GetTextTable(eLanguage );
			break;
		}

		return ret;
	}
}
