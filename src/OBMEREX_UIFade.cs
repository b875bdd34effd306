/*
 * Fades a UI sprite's alpha with a TweenAlpha, keeping the duration proportional to how far the
 * alpha still has to go. FadeOut activates the object and tweens to 1. FadeIn tweens to 0, and
 * OnFinishFadeIn deactivates the object when it ends.
 */
using UnityEngine;



public class OBMEREX_UIFade : MonoBehaviour
{

	[SerializeField] UISprite m_fade_sprite;
	[SerializeField] float m_fade_time;	// フェード時間

	TweenAlpha m_tween;

	/// <summary>
	/// フェードアウト
	/// </summary>
	public void FadeOut()
	{
		__FadeOut();
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public void FadeIn()
	{
		__FadeIn();
	}

	/// <summary>
	/// Sets the fade time.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetFadeTime(float time)
	{
		m_fade_time = time;
	}

	/// <summary>
	/// Sets the color of the fade.
	/// </summary>
	/// <param name="col">Col.</param>
	public void SetFadeColor( Color col )
	{
		m_fade_sprite.color = new Color( col.r , col.g , col.b , m_fade_sprite.color.a );
	}

	public void SetColor( Color col )
	{
		m_fade_sprite.color = col;
	}


	public bool IsEndFade()
	{
		// A fade that was never started counts as finished.
		if( m_tween == null ) return true;
		return !m_tween.enabled;
	}


	void __FadeOut()
	{
		if( m_fade_sprite.alpha >= 1f ) return;
		
		gameObject.SetActive(true);
		TweenAlpha tw = TweenAlpha.Begin( m_fade_sprite.gameObject , m_fade_time , 1f );
		tw.from = m_fade_sprite.alpha;
		tw.to = 1f;
		// Example: fade time 0.5 s and current alpha 0.4 give a 0.3 s tween to 1. An alpha already
		// at 1 returns early.
		tw.duration = ( 1f - m_fade_sprite.alpha ) * m_fade_time;
		tw.Play(true);
		tw.enabled = true;
		
		m_tween = tw;
	}


	void __FadeIn()
	{
		if( m_fade_sprite.alpha <= 0f ) return;
		gameObject.SetActive(true);
		TweenAlpha tw = TweenAlpha.Begin( m_fade_sprite.gameObject , m_fade_time , 0f );
		tw.from = m_fade_sprite.alpha;
		tw.to = 0f;
		tw.duration = ( m_fade_sprite.alpha * m_fade_time );
		tw.Play(true);
		tw.enabled = true;
		// The tween calls OnFinishFadeIn by name on eventReceiver when it ends, which hides this
		// object.
		tw.callWhenFinished = "OnFinishFadeIn";
		tw.eventReceiver = gameObject;
		
		m_tween = tw;
	}
	
	void OnFinishFadeIn()
	{
		gameObject.SetActive(false);
	}


}
