/*
 * Fills the UILabel on the same object with a message looked up by sheet and key from
 * MOB_ParamMessageManager, once in Start and again on each UpdateText call.
 */
using UnityEngine;

public class MOB_LabelLocalizer : MonoBehaviour 
{

	[SerializeField]
	private MOB_ParamMessageManager.SHEET __sheet_;
	[SerializeField]
	private string __key_;

	private UILabel	m_base;

	void Start () 
	{
		m_base	=	gameObject.GetComponent<UILabel>();
		if(m_base==null)
		{
			Debug.LogError( gameObject.name + " / UILabel not found" );
			return;
		}

		UpdateText();
	}

	/// <summary>
	/// テキストデータ設定
	/// </summary>
	/// <param name="_sheet">指定テーブル</param>
	/// <param name="_key">対象文字列キー</param>
	public void SetText( MOB_ParamMessageManager.SHEET _sheet, string _key )
	{
		// Only stores the sheet and key; the label changes the next time UpdateText is called.
		__sheet_ = _sheet;
		__key_ = _key;
	}

	/// <summary>
	/// テキストデータ更新
	/// </summary>
	public void UpdateText()
	{
		// If no UILabel was found in Start, updates do nothing.
		if(m_base==null)
		{
			return;
		}
		
		m_base.text	= OBMEREX_SingletonMonoBehaviour<MOB_ParamMessageManager>.Instance.GetMessage( __sheet_, __key_ );	
	}
}
