using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 吹き出しのティッカー.
/// Shows its messages in turn through the label, for as long as the label lives. limit is how
/// many characters the label shows at once: a longer message scrolls through that window one
/// character a step. The float is the wait before the first message.
/// </summary>
public class OBMEREX_ScrollLabel
{

	const float	HOLD_TIME	= 3f;		// 収まるメッセージの表示時間.
	const float	EDGE_TIME	= 1f;		// スクロールの前後の停止時間.
	const float	STEP_TIME	= 0.2f;		// 一文字送る時間.

	UILabel			m_Label;
	int				m_Limit;
	float			m_Delay;
	List< string >	m_Messages = new List<string>();


	/// <summary>
	/// </summary>
	/// <param name="label">The balloon's label.</param>
	/// <param name="limit">Characters shown at once; zero or less shows whole messages.</param>
	/// <param name="delay">Seconds before the first message.</param>
	public OBMEREX_ScrollLabel( UILabel label, int limit, float delay )
	{
		m_Label = label;
		m_Limit = limit;
		m_Delay = delay;
	}

	/// <summary>
	/// Adds a message to the turn.
	/// </summary>
	public void AddMessage( string message ) { m_Messages.Add( message ); }

	/// <summary>
	/// Starts showing the messages; with none the label is cleared.
	/// </summary>
	public void StartScrollTween()
	{
		if( m_Label == null ) return;

		m_Label.text = string.Empty;
		if( m_Messages.Count == 0 ) return;

		m_Label.StartCoroutine( Scroll() );
	}


	// ---------------

	IEnumerator Scroll()
	{
		if( m_Delay > 0f ) yield return new WaitForSeconds( m_Delay );

		while( true )
		{
			foreach( string message in m_Messages )
			{
				if( m_Limit <= 0 || message.Length <= m_Limit )
				{
					m_Label.text = message;
					yield return new WaitForSeconds( HOLD_TIME );
					continue;
				}

				m_Label.text = message.Substring( 0, m_Limit );
				yield return new WaitForSeconds( EDGE_TIME );
				for( int i = 1 ; i + m_Limit <= message.Length ; i++ )
				{
					m_Label.text = message.Substring( i, m_Limit );
					yield return new WaitForSeconds( STEP_TIME );
				}
				yield return new WaitForSeconds( EDGE_TIME );
			}
		}
	}

}
