/*
 * Turns tab-separated text tables into lists of row objects. OBMEREX_Param_Loader takes the bytes
 * from an assigned TextAsset or from Resources under "Param/", splits each line on tabs and passes
 * the cells to a new T's Create. Read must run first, because it creates mParamList, which Count,
 * the indexer, SetText and enumeration all use. OBMEREX_List_Message_Loader adds three
 * string-keyed hashtables, one for Japanese, one for English and one for other text.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/*
	データテーブルをクラス化するのに使用するクラス
*/
public class OBMEREX_ListBase
{
	public OBMEREX_ListBase(){}
	public virtual void Create( string[] values ){
	}
	public virtual void SetText(){
	}
}

[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field, AllowMultiple = false )]
public class OBMEREX_List_Attribute : Attribute
{
	public enum ListAttributeType
	{
		None,
		Enable,
		Disable,
	}
	private string m_name;
	private ListAttributeType m_attType;
	
	public OBMEREX_List_Attribute( string _name,int _attType ){
		m_name = _name;
		// The int is cast without a range check: 0 becomes None, 1 Enable and 2 Disable, and any
		// other value is stored as it is.
		m_attType = (ListAttributeType)_attType;
	}
	public string Name{
  		get{ return m_name; }
 	}
	public ListAttributeType Type{
  		get{ return m_attType; }
 	}
}



/*
	テキストクラスの読み取り用クラス　
*/
public class OBMEREX_List_Message_Loader<T> : OBMEREX_Param_Loader<T> where T : OBMEREX_ListBase , new ()
{
	public Hashtable mHashtableJPN;
	public Hashtable mHashtableENG;
	public Hashtable mHashtableOTH;
	public OBMEREX_List_Message_Loader( string file_name ) : base( file_name ){
		InitHashtable();
	}
	
	protected void InitHashtable(){
		mHashtableJPN = new Hashtable();
		mHashtableENG = new Hashtable();
		mHashtableOTH = new Hashtable();
	}

	public void SetHashtable( string key , string jpn , string eng , string oth ){
		jpn = ReplaceLineCode( jpn );
		eng = ReplaceLineCode( eng );
		oth = ReplaceLineCode( oth );
		mHashtableJPN[key] = jpn;
		mHashtableENG[key] = eng;
		mHashtableOTH[key] = oth;	
	}
	
	private string ReplaceLineCode( string src ){
		// Splits on the two characters backslash and n, drops the empty pieces and joins the rest
		// with real newlines. For example, "a\\nb" becomes "a", a newline, then "b", and "\\n\\nx"
		// becomes "x", so leading, trailing or doubled markers disappear.
		string[] split = src.Split( new string[]{"\\n"} , StringSplitOptions.RemoveEmptyEntries );
		string result = string.Empty;
		for( int i = 0 ; i < split.Length ; i++ ){
			result += split[i];
			if( i + 1 < split.Length ){
				result += '\n';
			}
		}
		return result;
	}
	
	/// <summary>
	/// Only Japanese, English and Unknown are mapped, and any other language returns an empty
	/// string. A key that is missing from the table returns null.
	/// </summary>
	public string GetText( SystemLanguage _Language , string key ){
		switch( _Language )
		{
			case SystemLanguage.Japanese:
			return (string)mHashtableJPN[key];
			case SystemLanguage.English:
			return (string)mHashtableENG[key];
			case SystemLanguage.Unknown:
			return (string)mHashtableOTH[key];
		}
		return string.Empty;
	}
	
	public Hashtable GetTextTable( SystemLanguage _Language ){
		switch( _Language )
		{
			case SystemLanguage.Japanese:
			return mHashtableJPN;
			case SystemLanguage.English:
			return mHashtableENG;
			case SystemLanguage.Unknown:
			return mHashtableOTH;
		}
		return null;
	}
}

/*
	パラメータ読み込み用クラス
*/
public class OBMEREX_Param_Loader<T> : OBMEREX_IParam_Loader where T : OBMEREX_ListBase , new()
{
	public List<T> mParamList;
	protected string mFileName = string.Empty;
	protected TextAsset mTextAsset;
	public OBMEREX_Param_Loader( string file_name ){
		mFileName = file_name;
	}
	public int Count{
    	get{ return mParamList.Count; }
	}
	public object this[ int index ]{
		get
		{ 
			// Out-of-range indexes are clamped: -3 reads row 0, and Count+5 reads the last row.
			// With an empty list the index becomes -1 and the list access throws.
			if( index <= 0 ){
				index = 0;
			}
			if( index > mParamList.Count - 1 ){
				index = mParamList.Count - 1;
			}
			return mParamList[ index ]; 
		}
	}
	
	public void Read(){
		ReadBegin();
        MemoryStream	memoryStream	= new MemoryStream( LoadResource( mFileName ) );
        StreamReader	reader			= new StreamReader( memoryStream );
        // Every line is passed on, including an empty one, which arrives as a single empty cell.
        while( reader.EndOfStream == false ){
           	string	line	= reader.ReadLine();
           	string[] split = line.Split('\t');
			ReadLine( split );
    	}
     	reader.Dispose();
		memoryStream.Dispose();
	}
	
	public void SetAsset( TextAsset asset ){
		mTextAsset = asset;
	}
	
	public string GetFileName(){
		return mFileName;
	}	

	private void ReadBegin(){
		// A fresh list is made on every call, so reading again drops the rows from the earlier
		// read.
		mParamList = new List<T>();
	}
	
	public void SetText(){
		for( int i = 0 ; i < mParamList.Count ; i++ ){
			mParamList[i].SetText();
		}
	}
	
	protected virtual void ReadLine( string[] values ){
		T paramData = new T();
		paramData.Create( values );
		mParamList.Add( paramData );
	}
	
	protected byte[] LoadResource( string file ){
		if( mTextAsset != null ){
			return mTextAsset.bytes;
		}
		
		// An asset set through SetAsset takes priority. Otherwise the file must exist under
		// Resources/Param, or the null cast result is dereferenced here.
		return (Resources.Load( "Param/" + file ) as TextAsset).bytes;
	}
	
	public IEnumerator<T> GetEnumerator(){
		foreach( T data in mParamList )
		{
			yield return data;
		}
	}
}
