/*
 * Holds one balloon row per scene. Create reads five columns in order and converts id, key_count
 * and limit with Convert.ToInt32, so a non-numeric cell throws FormatException.
 */
using UnityEngine;
using System;

[Serializable]
public class MOB_List_Balloon : OBMEREX_ListBase {
	public int			id;
	public String		scene_name;
	public String		key;
	public int			key_count;
	public int			limit;

	/// <summary>
	/// インポートしたExcelデータをデネストするメソッド
	/// 配列の順番はExcelのシートに並んでいる項目の順番
	/// </summary>
	/// <param name="data"></param>
	public override void Create(String[] data) {
		id			=	Convert.ToInt32( data[ 0 ] );
		scene_name	=	data[ 1 ];
		key			=	data[ 2 ];
		key_count	=	Convert.ToInt32( data[ 3 ] );
		limit		=	Convert.ToInt32( data[ 4 ] );
	}
}
