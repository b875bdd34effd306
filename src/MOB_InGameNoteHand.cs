/*
 * Drives a hand note that does not scroll. Each UpdatePosition call steps a four-state machine
 * from the note time. When the note appears, it is placed at the manager's next hand locator, and
 * m_goo's UV offset advances until the tap window opens. Then m_paa replaces m_goo. Hit, Miss or
 * the end of the tap window start the out animation, and the object deactivates once that
 * animation stops.
 */
using UnityEngine;
/// ノーツ：ハンド
public class MOB_InGameNoteHand : MOB_InGameNoteObject
{
	/// アニメーションコンポーネント
	public Animation m_animation;
	/// モデルの＜＃
	public MOB_InGameMeshModifier m_goo;
	/// 腕モデル
	public GameObject m_paa;
	/// アニメーション_in
	public string m_animName_in = string.Empty;
	/// アニメーション_out
	public string m_animName_out = string.Empty;
	/// 状態
	private State m_state;
	/// 初期化
	public override void Setup(MOB_InGameNoteObjectManager a_manager, float a_noteTime, float a_noteHeight, int a_noteObjectType)
    {
        base.Setup(a_manager, a_noteTime, a_noteHeight, a_noteObjectType);
		MOB_InGameManager.GetInstance().EntryNoteHand(this);
    }
	/// 初期化
	public override void Initialize()
    {
		// The state must be Init before base.Initialize, because base.Initialize calls this
		// class's UpdatePosition, which can start the in phase at once if the play time has
		// already passed.
		m_state = State.Init;
		gameObject.SetActive(false);
        base.Initialize();
    }
	/// 位置更新
	public override void UpdatePosition()
	{
		float playTime = m_manager.GetPlayTime();
		float posInTime = m_noteTime - m_manager.GetMusicBarTime();
		// Example: noteTime 10, music bar time 2 and TapTimingStart 0.1 give posIn 8 and posOn
		// 9.9. The checks below are sequential, so one call can enter InTime and run that block
		// too.
		float posOnTime = m_noteTime - MOB_InGameManager.TapTimingStart;
		float posOutTime = m_noteTime + MOB_InGameManager.TapTimingEnd;
		if ((m_state == State.Init) && (playTime >= posInTime))
		{
			m_state = State.InTime;
			gameObject.SetActive(true);
			m_goo.gameObject.SetActive(true);
			m_paa.SetActive(false);
			// 画面外に生成 >
			base.transform.localPosition = m_manager.GetNextHandPosition();
			// < 画面外に生成
			m_animation.Play(m_animName_in);
		}
		if (m_state == State.InTime)
		{
			// With those numbers, playTime 8.95 gives endness 0.95 / 1.9 = 0.5, so the UV offset y
			// is 0.25; it reaches 0.5 at posOn.
			float endness = Mathf.Clamp01((playTime - posInTime) / (posOnTime - posInTime));
			float gooEndness = Mathf.Lerp(0.0f, 0.5f, endness);
			m_goo.SetUVOffsetScale(new Vector2(0.0f, gooEndness), Vector2.one);
			if (playTime >= posOnTime)
			{
				m_state = State.OnTime;
				m_goo.gameObject.SetActive(false);
				m_paa.SetActive(true);
			}
		}
		if ((m_state == State.OnTime) && (playTime >= posOutTime))
		{
			StartStateOut();
		}
		// The object stays active until the out animation has finished playing.
		if ((m_state == State.OutTime) && (!m_animation.IsPlaying(m_animName_out)))
		{
			gameObject.SetActive(false);
		}
	}
	/// 叩けた
	public void Hit()
	{
		// Hit and Miss move to OutTime from whatever state the note is in, ending the tap window
		// early.
		StartStateOut();
	}
	/// 叩けなかった
	public void Miss()
	{
		StartStateOut();
	}
	/// アウト開始
	private void StartStateOut()
	{
		m_state = State.OutTime;
		m_animation.Play(m_animName_out);
	}
	/// 削除
	protected override void OnDestroy()
    {
		// Unregisters from MOB_InGameManager before the base cleanup runs.
		MOB_InGameManager.GetInstance().RemoveNoteHand(this);
        base.OnDestroy();
    }
	/// Start() : Unity event function
	protected override void Start()
	{
		base.Start();
	}
	/// Update() : Unity event function
	protected override void Update()
	{
		base.Update();
	}
	/// 状態
	private enum State
	{
		/// 初期
		Init,
		/// イン
		InTime,
		/// オン
		OnTime,
		/// アウト
		OutTime,
	}
}
