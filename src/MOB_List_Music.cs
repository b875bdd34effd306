/*
 * Holds one music row. Create reads six columns, converting music_id and unlock_content_id with
 * Convert.ToInt32 and keeping the key and asset ids as strings; MOB_ParamManager.GetMusic(int)
 * finds a row by music_id.
 */
using UnityEngine;
using System;

[Serializable]
public class MOB_List_Music : OBMEREX_ListBase {
	public int	music_id;
	public String	info_key;
	public String	icon_asset_id;
	public String	audio_asset_id;
	public int	unlock_content_id;
	public String	short_audio_id;

	/// <summary>
	/// インポートしたExcelデータをデネストするメソッド
	/// 配列の順番はExcelのシートに並んでいる項目の順番
	/// </summary>
	/// <param name="data"></param>
	public override void Create(String[] data) {
		music_id	=	Convert.ToInt32( data[ 0 ] );
		info_key	=	data[ 1 ];
		icon_asset_id	=	data[ 2 ];
		audio_asset_id	=	data[ 3 ];
		unlock_content_id	=	Convert.ToInt32( data[ 4 ] );
		short_audio_id	=	data[ 5 ];
	}
}
