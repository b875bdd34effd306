/*
 * Holds one message row: Create copies key, name_jp, name_en and name_ot from columns 0 to 3 as
 * strings, and MOB_ParamMessageManager indexes them under the BALLOON sheet.
 */
using UnityEngine;
using System;

[Serializable]
public class MOB_List_MessageBalloon : OBMEREX_ListBase {
	public String		key;
	public String		name_jp;
	public String		name_en;
	public String		name_ot;
	
	/// <summary>
	/// インポートしたExcelデータをデネストするメソッド
	/// 配列の順番はExcelのシートに並んでいる項目の順番
	/// </summary>
	/// <param name="data"></param>
	public override void Create(String[] data) {
		key		=	data[ 0 ];
		name_jp	=	data[ 1 ];
		name_en	=	data[ 2 ];
		name_ot	=	data[ 3 ];
	}
}
