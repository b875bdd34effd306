/*
 * Holds one achievement row from an imported sheet: Create converts column 0 to the integer
 * achievement_id and copies ios_id and android_id from columns 1 and 2.
 */
using UnityEngine;
using System;

[Serializable]
public class MOB_List_Achievement : OBMEREX_ListBase {
	public Int32		achievement_id;
	public String		ios_id;
	public String		android_id;

	/// <summary>
	/// インポートしたExcelデータをデネストするメソッド
	/// 配列の順番はExcelのシートに並んでいる項目の順番
	/// </summary>
	/// <param name="data"></param>
	public override void Create(String[] data) {
		achievement_id	=	Convert.ToInt32( data[ 0 ] );
		ios_id			=	data[ 1 ];
		android_id		=	data[ 2 ];
	}
}
