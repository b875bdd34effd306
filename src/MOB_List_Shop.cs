/*
 * Holds one shop product row: Create keeps both product id strings and jpn as text and converts
 * column 2, unlock_content_id, to an integer with Convert.ToInt32.
 */
using UnityEngine;
using System;

[Serializable]
public class MOB_List_Shop : OBMEREX_ListBase{
    public String product_id_ios;
    public String product_id_android;
	public int	unlock_content_id;
	public String	jpn;

	/// <summary>
	/// インポートしたExcelデータをデネストするメソッド
	/// 配列の順番はExcelのシートに並んでいる項目の順番
	/// </summary>
	/// <param name="data"></param>
	public override void Create(String[] data) {
        product_id_ios = data[ 0 ];
        product_id_android = data[ 1 ];
		unlock_content_id	=	Convert.ToInt32( data[ 2 ] );
		jpn	=	data[ 3 ];
	}
}
