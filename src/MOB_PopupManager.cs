/*
 * Shows one modal popup at a time, built from a prefab under PopupParent. Open destroys any
 * previous popup, builds a new one, sets its text and the buttons for the PopupType, stores the
 * button delegates and plays the scale and alpha tweens forward. When the alpha tween ends, it
 * calls PopupOpened by message; that fires the one-shot opened callback and only then attaches
 * Close and the stored delegates to the buttons. Close plays the tweens backward, and PopupClosed
 * fires the one-shot closed callback and destroys the popup.
 */
using UnityEngine;

public class MOB_PopupManager : OBMEREX_SingletonMonoBehaviour<MOB_PopupManager>
{
	public enum PopupType {
		NONE	= 0,
		SINGLE	= 1,
		DOUBLE	= 2,
	}

	public delegate void               CallBack();

	[SerializeField]private GameObject PopupPrefab;
	[SerializeField]private Transform  PopupParent;

	/// <summary>
	/// One-shot callbacks set through the public SetCallBack. Each is cleared after it fires, so it
	/// must be set again for the next popup.
	/// </summary>
	private CallBack				   m_opened;
	private CallBack				   m_closed;

	/// <summary>
	/// Button delegates kept from Open until the open animation ends, when PopupOpened attaches
	/// them; until then clicks run none of them.
	/// </summary>
	private EventDelegate              m_CallBack_L;
	private EventDelegate              m_CallBack_R;
	private EventDelegate              m_CallBack_C;
	
	private GameObject                 m_base;
	private MOB_PopupController        m_controller;

	public void Open(string _message, PopupType _type = PopupType.SINGLE, EventDelegate _l = null, EventDelegate _r = null, EventDelegate _c = null)
	{
		//ポップアップを作る
		this.PopupCreate();
		
		//テキスト設定
		this.SetMainText(_message);
		
		//タイプによりボタン出す分け出す
		this.SetButtonActive(_type);
		
		//コールバック設定
		this.SetCallBack(_l, _r, _c);

		//テキストと背景を若干出すのをずらしたいから
		this.SetTweenScaleAnime(m_base.GetComponentInChildren<TweenScale>(), true);
		// SetTweenAlphaAnime clears the alpha tween's receiver and callback name, so
		// SetTweenCallBack must run after it on the same tween.
		this.SetTweenAlphaAnime(m_base.GetComponentInChildren<TweenAlpha>(), true);
		this.SetTweenCallBack(m_base.GetComponentInChildren<TweenAlpha>(), true);
	}

	public void Close()
	{
		if(m_base == null)
			return;

		//ポップアップを消す
		//テキストと背景を若干出すのをずらしたいから
		this.SetTweenScaleAnime(m_base.GetComponentInChildren<TweenScale>(), false);
		this.SetTweenAlphaAnime(m_base.GetComponentInChildren<TweenAlpha>(), false);
		this.SetTweenCallBack(m_base.GetComponentInChildren<TweenAlpha>(), false);
	}
	
	public void SetMainText(string _message)
	{
		m_controller.SetText(_message);
	}
	
	public void SetCallBack(CallBack _opened, CallBack _closed)
	{
		m_opened = _opened;
		m_closed = _closed;
	}
	
	private void SetCallBack(EventDelegate _l, EventDelegate _r, EventDelegate _c)
	{
		m_CallBack_L = _l;
		m_CallBack_R = _r;
		m_CallBack_C = _c;
	}

	private void AddCallBack(EventDelegate _l, EventDelegate _r, EventDelegate _c)
	{
		m_controller.AddCallBack(_l, _r, _c);
	}
	
	private void SetButtonActive(PopupType _type)
	{
		switch(_type) {
		// NONE hides all buttons, so only a Close call from code dismisses it. SINGLE shows the
		// center button only; DOUBLE shows left and right.
		case PopupType.NONE   : m_controller.SetButtonActive(false, false, false); break;
		case PopupType.SINGLE : m_controller.SetButtonActive(false, false, true); break;
		case PopupType.DOUBLE : m_controller.SetButtonActive(true, true, false); break;
		}
	}
	
	private void PopupCreate()
	{
		// An existing popup is destroyed first, so only one exists at a time.
		if(m_base != null) {
			Destroy(m_base);
		}
		
		m_base = Instantiate(PopupPrefab) as GameObject;
		// Assigning transform.parent keeps the world transform, so the local position is then
		// copied from the prefab and the local scale reset to one.
		m_base.transform.parent			= PopupParent;
		m_base.transform.localPosition	= PopupPrefab.transform.localPosition;
		m_base.transform.localScale		= Vector3.one;

		m_controller = m_base.GetComponent<MOB_PopupController>();
	}
	
	private void PopupOpened()
	{
		Debug.Log("PopupOpened");
		// Fires once per open. Clearing it afterwards stops a callback set for one popup from
		// running for the next.
		if(m_opened != null) {
			m_opened();
		}
		m_opened = null;//解除
		

		// Close goes onto all three buttons before the caller's delegates, so a click starts the
		// close animation and then runs the caller's delegate. A null caller delegate leaves just
		// Close.
		EventDelegate base_c = new EventDelegate(this.Close);
		this.AddCallBack(base_c, base_c, base_c);
		this.AddCallBack(m_CallBack_L, m_CallBack_R, m_CallBack_C);
	}
	
	private void PopupClosed()
	{
		Debug.Log("PopupClosed");
		if(m_closed != null) {
			m_closed();
		}
		m_closed = null;//解除
		
		if(m_base != null) {
			Destroy(m_base);
		}
	}


	
	private void SetTweenScaleAnime(TweenScale _tween, bool _in)
	{
		_tween.enabled		= true;
		_tween.eventReceiver = null;
		_tween.callWhenFinished = string.Empty;
		// Opening grows the x scale from 0 to 1 while y and z stay 1, so the popup widens from a
		// vertical line; closing reverses this.
		_tween.from			= _in ? new Vector3(0, 1, 1) : Vector3.one;
		_tween.to			= _in ? Vector3.one : new Vector3(0, 1, 1);
		// Restarts from 'from', so a tween that already ran plays again.
		_tween.ResetToBeginning();
	}

	private void SetTweenAlphaAnime(TweenAlpha _tween, bool _in)
	{
		_tween.enabled		= true;
		_tween.eventReceiver = null;
		_tween.callWhenFinished = string.Empty;
		// Alpha rises from 0 to 0.75 on open and falls back on close, so the popup is never fully
		// opaque.
		_tween.from			= _in ? 0 : 0.75f;
		_tween.to           = _in ? 0.75f : 0;
		_tween.ResetToBeginning();
	}

	private void SetTweenCallBack(UITweener _tween, bool _in)
	{
		// The finish message goes by method name to this manager's GameObject, so PopupOpened and
		// PopupClosed must keep these names.
		_tween.eventReceiver    = this.gameObject;
		_tween.callWhenFinished = _in ? "PopupOpened" : "PopupClosed";
	}

}
