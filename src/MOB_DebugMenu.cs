/*
 * Draws a debug overlay with a DEBUG toggle and an OFF button at the top right. When toggled on,
 * it adds a full-screen box with a toolbar that picks which subsystem shows its own debug GUI.
 * Switch enables the debug GUI of exactly one of seven singletons by index, and AllOff passes an
 * index that matches none of them. The chosen page stays in m_page, so toggling the menu back on
 * restores the last page.
 */
using UnityEngine;

public class MOB_DebugMenu : OBMEREX_SingletonMonoBehaviour<MOB_DebugMenu>
{
	private bool	m_Enable;
	private int		m_page;

	protected override void Initialize()
	{
		// Enables this menu's own debug GUI at creation, so its buttons are drawn from the start.
		SetEnableDebugGUI(true);
	}

	protected override	void					OnDebugGUI()
	{
		int		_h = 64;
		int		_w = 100;

		Rect	_r		=	new Rect( Screen.width - _w, 0, _w-40, _h );
		if( GUI.Button(_r, "DEBUG") )
		{
			m_Enable = !m_Enable;
			if(m_Enable == false)
			{
				AllOff();
			}
			else
			{
				Switch(m_page);
			}
		}

		// OFF hides every page and disables this component.
		_r		=	new Rect( Screen.width - 40, 0, 40, _h );
		if( GUI.Button(_r, "OFF") )
		{
			AllOff();
			enabled = false;
			return;
		}

		int _cnt = 0;

		// While the menu is toggled off, only the two buttons are drawn.
		if(m_Enable == false)
		{
			return;
		}

		Rect _r2 = new Rect(0,0,Screen.width,Screen.height);
		GUI.Box(_r2, string.Empty);

		string[] _menu_strs = new string[]{
			"Main",
			"UserData",
			"Param",
			"Social",
			"Scene",
			"Purchase",
			"AdMob",
		};
		// The toolbar is one button width per entry, offset one extra width from the right edge:
		// with 7 entries and _w of 100 it spans 700 pixels starting at Screen.width - 800.
		Rect _r3 = new Rect( Screen.width - _w*(_menu_strs.Length + 1), (_cnt+0)*_h, _w*(_menu_strs.Length), _h );
		int _prevPage = m_page;
		m_page = GUI.Toolbar( _r3, m_page, _menu_strs );
		_cnt++;

		if( _prevPage != m_page )
		{
			Switch( m_page );
		}

	}
	private void AllOff()
	{
		Switch(999);
	}

	private void Switch( int page )
	{
		// _p increments after each comparison, so the calls match pages 0 to 6 in toolbar order;
		// 999 matches none.
		int		_p = 0;

		OBMEREX_SingletonMonoBehaviour<MOB_MainSystem>.Instance.SetEnableDebugGUI( page==_p++ ); //0
		OBMEREX_SingletonMonoBehaviour<MOB_UserData>.Instance.SetEnableDebugGUI( page==_p++ );	//1
		OBMEREX_SingletonMonoBehaviour<MOB_ParamManager>.Instance.SetEnableDebugGUI( page==_p++ );//2
		OBMEREX_SingletonMonoBehaviour<OBMEREX_SocialManager>.Instance.SetEnableDebugGUI( page==_p++ ); //3
		OBMEREX_SingletonMonoBehaviour<MOB_SceneManager>.Instance.SetEnableDebugGUI( page==_p++ );	//4
		OBMEREX_SingletonMonoBehaviour<MOB_InAppPurchaseManager>.Instance.SetEnableDebugGUI( page==_p++ );	//5
		OBMEREX_SingletonMonoBehaviour<OBMEREX_AdBannerManager>.Instance.SetEnableDebugGUI( page==_p++ );	//6
	}

}
