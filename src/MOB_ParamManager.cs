/*
 * Singleton that holds the sheet-driven parameter tables for music, shop, achievements and
 * balloons. Initialize registers the four loaders in mLoadParam, has each loader Read its file,
 * and then calls SetText on each; OnChangeLanguage repeats the SetText pass. The list getters
 * return each loader's mParamList itself, so every caller shares the same list. The id and scene
 * lookups return the first matching row, or null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// パラメータ管理 詳細化クラス.
/// </summary>
public class MOB_ParamManager : OBMEREX_SingletonMonoBehaviour< MOB_ParamManager >
{
    //==============================
    // private定義.
    //==============================
	//ロードしたパラメータを集合させておくモノ.
	private HashSet< OBMEREX_IParam_Loader >	mLoadParam	=	new HashSet< OBMEREX_IParam_Loader >( );

	//Excel Parameters.
	private OBMEREX_Param_Loader< MOB_List_Music >	mMusic	=	new OBMEREX_Param_Loader< MOB_List_Music >( "MOB_List_Music" );
    /// <summary>
    /// Each loader's constructor argument is the file name that GetParam compares against
    /// GetFileName.
    /// </summary>
    private OBMEREX_Param_Loader<MOB_List_Shop> mShop = new OBMEREX_Param_Loader<MOB_List_Shop>("MOB_List_Shop");
	private OBMEREX_Param_Loader< MOB_List_Achievement >	mAchievement	=	new OBMEREX_Param_Loader< MOB_List_Achievement >( "MOB_List_Achievement" );
	private OBMEREX_Param_Loader< MOB_List_Balloon >	mBalloon	=	new OBMEREX_Param_Loader< MOB_List_Balloon >( "MOB_List_Balloon" );

	//--------------------------------------------------------------------------
	// 楽曲のパラメーターを取得する.
	//--------------------------------------------------------------------------
	public List< MOB_List_Music >	GetMusic( )
	{
		// Returns the loader's list itself rather than a copy.
		return	mMusic.mParamList;
	}

	//--------------------------------------------------------------------------
	// ショップ商品のパラメータを取得する.
	//--------------------------------------------------------------------------
	public List<MOB_List_Shop> GetShop()
	{
		return mShop.mParamList;
	}

	//--------------------------------------------------------------------------
	// 実績のパラメータを取得する.
	//--------------------------------------------------------------------------
	public List< MOB_List_Achievement >	GetAchievements( )
	{
		return	mAchievement.mParamList;
	}

	//--------------------------------------------------------------------------
	// Balloonのパラメータを取得する.
	//--------------------------------------------------------------------------
	public List< MOB_List_Balloon >	GetBalloon( )
	{
		return	mBalloon.mParamList;
	}

	//--------------------------------------------------------------------------
	// music_idの一致する楽曲パラメータを取得する.
	//--------------------------------------------------------------------------
	public MOB_List_Music	GetMusic( int _music_id )
	{
		// List.Find returns the first row whose music_id matches, or null when none does.
		return	mMusic.mParamList.Find(
				delegate( MOB_List_Music tmp )
				{
					return tmp.music_id == _music_id;
				} );
	}

	//--------------------------------------------------------------------------
	// achievement_idの一致する実績パラメータを取得する.
	//--------------------------------------------------------------------------
	public MOB_List_Achievement	GetAchievement( int _achievement_id )
	{
		// Returns the first row with this achievement_id, or null.
		return	mAchievement.mParamList.Find(
				delegate( MOB_List_Achievement tmp )
				{
					return tmp.achievement_id == _achievement_id;
				} );
	}

	//--------------------------------------------------------------------------
	// シーンが一致するバルーンパラメータを取得する.
	//--------------------------------------------------------------------------
	public MOB_List_Balloon	GetBalloon( string _scene_name )
	{
		return	mBalloon.mParamList.Find(
				delegate( MOB_List_Balloon tmp )
				{
					// CompareTo is a culture-sensitive comparison, and a result of 0 counts as a
					// match; a row whose scene_name is null throws here.
					return tmp.scene_name.CompareTo( _scene_name ) == 0;
				} );
	}

	//--------------------------------------------------------------------------
	// "fileName"と一致するファイル名のExcelParamクラスのインスタンスを返す.
	//--------------------------------------------------------------------------
	public OBMEREX_IParam_Loader	GetParam(string fileName)
	{
		// Searches only the loaders that Add registered; FirstOrDefault gives null when no
		// registered loader has this file name, or before Initialize has run.
		return mLoadParam.FirstOrDefault( c => c.GetFileName( ) == fileName );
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
		mLoadParam.Add( mMusic );
        // Because mLoadParam is a HashSet, adding the same loader twice has no effect, and its
        // enumeration order is unspecified, so Read and SetText must not depend on order.
        mLoadParam.Add( mShop );
		mLoadParam.Add( mAchievement );
		mLoadParam.Add( mBalloon );
	}

	//--------------------------------------------------------------------------
	// 登録済みExcelParamクラス全ての読み込み処理.
	//--------------------------------------------------------------------------
	private void Read()
	{
		foreach( OBMEREX_IParam_Loader param in mLoadParam )
		{
			// Read must run before SetText and before any getter use, because it is what fills
			// mParamList.
			param.Read( );
		}
	}

	//--------------------------------------------------------------------------
	// 現在の言語を反映する.
	//--------------------------------------------------------------------------
	public void OnChangeLanguage( )
	{
		foreach( OBMEREX_IParam_Loader param in mLoadParam )
		{
			// Applies the current language on every registered loader; Initialize calls this once,
			// and it must be called again after the language changes.
			param.SetText( );
		}
	}
}
