/*
 * Holds one popup's message label and its left, right and center buttons. MOB_PopupManager sets
 * the text, shows the buttons for the popup type and attaches click delegates through it; missing
 * buttons and null delegates are skipped.
 */
using UnityEngine;

public class MOB_PopupController : MonoBehaviour
{
	[SerializeField] private UILabel	m_main;
	[SerializeField] private UIButton	m_Button_L;
	[SerializeField] private UIButton	m_Button_R;
	[SerializeField] private UIButton	m_Button_C;

	public void SetText(string _text)
	{
		m_main.text = _text;
	}

	public void AddCallBack(EventDelegate _l, EventDelegate _r, EventDelegate _c)
	{
		if(m_Button_L != null && _l != null) {
			// Adds to onClick rather than replacing it, so repeated calls stack more delegates on
			// the same button.
			m_Button_L.onClick.Add(_l);
		}
		if(m_Button_R != null && _r != null) {
			m_Button_R.onClick.Add(_r);
		}
		if(m_Button_C != null && _c != null) {
			m_Button_C.onClick.Add(_c);
		}
	}

	public void SetButtonActive(bool _l, bool _r, bool _c)
	{
		if(m_Button_L != null) {
			m_Button_L.gameObject.SetActive(_l);
		}
		if(m_Button_R != null) {
			m_Button_R.gameObject.SetActive(_r);
		}
		if(m_Button_C != null) {
			m_Button_C.gameObject.SetActive(_c);
		}
	}
}
