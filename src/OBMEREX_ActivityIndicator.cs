/*
 * Shows or hides a loading indicator through a scene-wide singleton. SetEnable hands the flag to
 * __DrawLoadingIcon, which picks either the serialized indicator GameObject or the platform
 * indicator driven through Handheld.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 回転するロードアイコン
/// </summary>
public class OBMEREX_ActivityIndicator : OBMEREX_SingletonMonoBehaviour<OBMEREX_ActivityIndicator>
{
	/// <summary>
	/// プラットフォームに依存しないローディングアイコンを使うかどうか.
	/// </summary>
	[SerializeField]
	private bool m_UseOriginalIndicator;
	
	/// <summary>
	/// m_UseOriginalIndicatorフラグがオンの時に使われるローディングアイコン.
	/// </summary>
	[SerializeField]
	private GameObject m_OriginalIndicator;

    /// <summary>
    /// ローディングアイコンの表示.
    /// </summary>
	/// <param name="flag">True to flag.</param>
	public void SetEnable( bool flag )
	{
		__DrawLoadingIcon( flag );
	}

	/// <summary>
	/// プライベートメソッド・ローディングアイコンの表示.
	/// </summary>
	private void __DrawLoadingIcon(bool flag)
	{
		// プラットフォームチェック
		bool useOriginal = m_UseOriginalIndicator;
		// In the OS X or Windows editor the GameObject indicator is forced on whatever
		// m_UseOriginalIndicator says, but the null check below can still switch it back off.
		if( Application.platform == RuntimePlatform.OSXEditor ||
		    Application.platform == RuntimePlatform.WindowsEditor )
		{
			useOriginal = true;
		}
		// オリジナルがあるかチェック
		if( m_OriginalIndicator == null ){ useOriginal = false; }
		
		if( flag )
		{
			if( useOriginal )
			{// オリジナルローディングアイコンを表示
				m_OriginalIndicator.SetActive( true );
			}
			else
			{// スタイルを設定するなどプラットフォームに依存している
				StartCoroutine( CoroutineDrawLoadingIcon() );
			}
		}
		else
		{
			// Hiding works out the choice again, so it reaches the indicator that was shown only
			// if the flag and the GameObject are unchanged between the two calls.
			if( useOriginal )
			{ // オリジナルローディングアイコンを非表示
				m_OriginalIndicator.SetActive( false );
			}
			else
			{// 標準のローディングアイコンを非表示
				Handheld.StopActivityIndicator();
			}
		}
	}

	/// <summary>
	/// ステイルの設定などコルーチンで行っている
	/// </summary>
	private IEnumerator CoroutineDrawLoadingIcon()
	{
		Handheld.SetActivityIndicatorStyle( AndroidActivityIndicatorStyle.Small );
		Handheld.StartActivityIndicator();

		// StartCoroutine runs the body up to this yield at once, so both Handheld calls happen
		// during the SetEnable call itself.
		yield return new WaitForSeconds(0);
	}

}
