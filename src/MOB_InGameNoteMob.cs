/*
 * Runs a scrolling mob note whose behaviour comes from a MOB_InGameNoteMobParam asset. In the Note
 * state it scrolls through the base class, and a special mob's height also oscillates over time.
 * Join and Arrange stop the scrolling and hand movement to Update: Join eases toward a follow
 * target, while Arrange moves onto a placement over a fixed time and then dances. FinishPose plays
 * the closing animation. Setup registers the mob with MOB_InGameManager and OnDestroy removes it.
 */
using UnityEngine;
/// ノーツ：MOB
[AddComponentMenu("InGame/NoteMob")]
public class MOB_InGameNoteMob : MOB_InGameNoteObject
{
	/// モブパラメーター
	public MOB_InGameNoteMobParam m_param;
	/// モデル
	public GameObject m_model;
	/// アニメーションコンポーネント
	public Animation m_animation;
	/// ノートオブジェクトリスト
	public GameObject[] m_noteObjectList;
	/// フォローオブジェクトリスト
	public GameObject[] m_followObjectList;
	// 状態
	private State m_state;
	/// 移動
	private Transform m_moveTarget;
	/// 移動終了時間
	private float m_moveEndTime;
	/// 移動時間
	private float m_moveDuration;
	/// 移動速度
	public float m_joinSpeed = 1.0f;
	/// 移動開始位置
	private Vector3 m_moveStartPosition = Vector3.zero;
	/// 基本判定位置高さ
	private float m_baseNoteHeight;
	/// スペシャルか
	public bool IsSpecial()
	{
		return m_param.special;
	}
	/// タップノートか
	public bool IsTapNote()
	{
		return m_param.tap;
	}
	/// 名前キーワード
	public string GetNameKeyword()
	{
		return m_param.nameKeyword;
	}
	/// 名前最大値
	public int GetNameMax()
	{
		return m_param.nameMax;
	}
	/// 名前キー
	public string GetNameKey(int a_index)
	{
		// Example: keyword ABC and index 7 give _TXT_IN_GAME_CH_ABC_007, with the index
		// zero-padded to three digits.
		return "_TXT_IN_GAME_CH_" + m_param.nameKeyword + "_" + a_index.ToString("D3");
	}
	/// 初期化
	public override void Setup(MOB_InGameNoteObjectManager a_manager, float a_noteTime, float a_noteHeight, int a_noteObjectType)
	{
		base.Setup(a_manager, a_noteTime, a_noteHeight, a_noteObjectType);
		m_baseNoteHeight = a_noteHeight;
		MOB_InGameManager.GetInstance().EntryNoteMob(this);
	}
	/// 初期化
	public override void Initialize()
	{
		m_state = State.Note;
		gameObject.SetActive(false);
		// Starts in note mode, with note objects shown and follow objects hidden. base.Initialize
		// then resets the visibility flag and positions the note, which activates it only if it is
		// in frame.
		SwitchObjectVisible(true);
		base.Initialize();
	}
	/// オブジェクト表示切り替え
	private void SwitchObjectVisible(bool a_noteMode)
	{
		for (int i = 0; i < m_noteObjectList.Length; ++i)
		{
			m_noteObjectList[i].SetActive(a_noteMode);
		}
		for (int i = 0; i < m_followObjectList.Length; ++i)
		{
			m_followObjectList[i].SetActive(!a_noteMode);
		}
	}
	/// 叩けた
	public void Hit()
	{
		PlayAnimation(m_param.animName_hit);
	}
	/// 叩けなかった
	public void Miss()
	{
		PlayAnimation(m_param.animName_miss);
	}
	/// 合流（フォロー開始）
	public void Join(Transform a_place)
	{
		m_state = State.Join;
		gameObject.SetActive(true);
		SwitchObjectVisible(false);
		m_moveTarget = a_place;
		// A mob that is not in frame is first put at the target's position with x = -1024, so
		// UpdateStateJoin eases it in from there instead of from its last scroll position.
		if (m_visibleFlag != VisibleFlag.Visible)
		{
			Vector3 pos = a_place.position;
			pos.x = -1024.0f;
			m_transform.position = pos;
		}
		PlayAnimation(m_param.animName_skip);
	}
	/// 配置
	public void Arrange(Transform a_place, float a_endTime)
	{
		m_state = State.Arrange;
		m_model.SetActive(true);
		m_moveTarget = a_place;
		m_moveStartPosition = m_transform.position;
		m_moveEndTime = a_endTime;
		// The duration runs from this call to a_endTime; UpdateStateArrange turns the time left
		// into a fraction going from 1 to 0.
		m_moveDuration = a_endTime - m_manager.GetPlayTime();
		PlayAnimation(m_param.animName_skip);
	}
	/// ポーズ終了
	public void FinishPose()
	{
		StartStateFinishPose();
	}
	/// 位置更新
	public override void UpdatePosition()
	{
		// Only the Note state scrolls; after Join or Arrange the per-frame state updates own the
		// position.
		if (m_state != State.Note)
		{
			return;
		}
		if (m_param.special)
		{
			float cycle = 2.0f;
			float nowTime = (m_manager.GetPlayTime() - m_noteTime) / cycle;
			// The phase starts at the asin of the base height, so at playTime == noteTime the
			// height equals the base height for bases in 0..1. The phase then advances π/4 per
			// second, so the height pattern repeats every 4 seconds.
			float waveTime = Mathf.Asin(m_baseNoteHeight) + Mathf.PI / 2 * nowTime;
			m_noteHeight = Mathf.Abs(Mathf.Sin(waveTime));
		}
		base.UpdatePosition();
	}
	/// Ｙ位置からＺ位置計算
	private float _CalcNoteObjectPositionZ(float a_y)
	{
		return MOB_InGameManager.GetInstance().CalcNoteObjectPositionZ(a_y);
	}
	/// Ｚ位置計算
	protected override float CalcNoteObjectPositionZ()
	{
		float posY = m_manager.CalcNoteObjectPositionY(m_noteHeight);
		return _CalcNoteObjectPositionZ(posY);
	}
	/// 画面内に入った
	protected override void OnNoteObjetFrameIn()
	{
		// Tap notes enter the frame with the model hidden; UpdateStateNote shows the model and
		// starts the walk once the note is less than 1.2 s away.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			if (!IsTapNote())
			{
				PlayAnimation(m_param.animName_walk);
			}
			else
			{
				m_model.SetActive(false);
			}
		}
	}
	/// 画面内から出た
	protected override void OnNoteObjetFrameOut()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
	/// アニメーション再生
	private void PlayAnimation(string a_animName)
	{
		// An empty animation name in the parameter asset makes the matching call do nothing.
		if (!string.IsNullOrEmpty(a_animName))
		{
			m_animation.Play(a_animName);
		}
	}
	/// Awake() : Unity event function
	protected override void Awake()
	{
		base.Awake();
	}
	/// OnDestroy() : Unity event function
	protected override void OnDestroy()
	{
		base.OnDestroy();
		MOB_InGameManager.GetInstance().RemoveNoteMob(this);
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
		// Dance and FinishPose have no per-frame update, so the mob stays where Arrange left it
		// while those animations play.
		switch (m_state)
		{
		case State.Note:
			UpdateStateNote();
			break;
		case State.Join:
			UpdateStateJoin();
			break;
		case State.Arrange:
			UpdateStateArrange();
			break;
		}
	}
	/// 状態更新：通常ノート
	private void UpdateStateNote()
	{
		if (!m_model.activeSelf)
		{
			// This is also true once the note time has passed, since the difference is then
			// negative.
			if (m_noteTime - m_manager.GetPlayTime() < 1.2f)
			{
				m_model.SetActive(true);
				PlayAnimation(m_param.animName_walk);
			}
		}
	}
	/// 状態更新：合流
	private void UpdateStateJoin()
	{
		// Each frame covers a fixed fraction of the remaining distance, m_joinSpeed * deltaTime,
		// so the mob slows as it nears the target; at speed 1 and 60 fps that is about 1.7% per
		// frame. Z is then recomputed from the new y and offset by -70.
		Vector3 pos = Vector3.Lerp(m_transform.position, m_moveTarget.position, m_joinSpeed * Time.deltaTime);
		pos.z = _CalcNoteObjectPositionZ(pos.y) - 70.0f;
		m_transform.position = pos;
	}
	/// 状態更新：配置
	private void UpdateStateArrange()
	{
		float leftTime = m_moveEndTime - MOB_InGameManager.GetInstance().GetPlayTime();
		// Example: a 2 s duration with 0.5 s left gives endness 0.25, so the mob is 75% of the way
		// from its start to the target. At 0 it sits on the target and starts dancing.
		float endness = Mathf.Clamp01(leftTime / m_moveDuration);
		Vector3 pos = Vector3.Lerp(m_moveTarget.position, m_moveStartPosition, endness);
		m_transform.position = pos;
		if (endness <= 0.0f)
		{
			StartStateDance();
		}
	}
	/// ダンス状態へ遷移開始
	private void StartStateDance()
	{
		m_state = State.Dance;
		PlayAnimation(m_param.animName_dance);
	}
	/// ポーズ終了へ遷移開始
	private void StartStateFinishPose()
	{
		m_state = State.FinishPose;
		PlayAnimation(m_param.animName_finish);
	}
	/// 状態
	private enum State
	{
		/// 初期
		Init,
		/// 通常ノート
		Note,
		/// 合流
		Join,
		/// 配置
		Arrange,
		/// ダンス
		Dance,
		/// ポーズ終了
		FinishPose,
	}
}
