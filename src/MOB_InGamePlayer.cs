using UnityEngine;
/// インゲームプレーヤー
[AddComponentMenu("InGame/Player")]
public class MOB_InGamePlayer : MonoBehaviour
{
	/// Animationコンポーネント
	[SerializeField]
	private Animation m_animation;
	/// アニメーション_Move
	[SerializeField]
	private string m_animName_Move = string.Empty;
	/// アニメーション_Dance
	[SerializeField]
	private string m_animName_Dance = string.Empty;
	/// アニメーション_Finish
	[SerializeField]
	private string m_animName_Finish = string.Empty;
	/// インゲームマネージャー
	private MOB_InGameManager m_manager;
	/// 状態
	private State m_state;
	/// トランスフォーム
	private Transform m_transform;
	/// 移動ターゲット
	private Transform m_moveTarget;
	/// 移動終了時間
	private float m_moveEndTime;
	/// 移動時間
	private float m_moveDuration;
	/// 移動開始位置
	private Vector3 m_moveStartPosition = Vector3.zero;
	/// 位置
	public Vector3 position
	{
		// The setter writes the local position but the getter returns the world position. They
		// agree only when the parent has an identity transform.
		set { m_transform.localPosition = value; }
		get { return m_transform.position; }
	}

	/// セットアップ
	public void Setup()
	{
	}

	/// 初期化
	public void Initizalie ()
    {
		m_state = State.Playable;
    }

	/// 配置
	public void Arrange(Transform a_place, float a_endTime)
	{
		m_moveTarget = a_place;
		m_moveStartPosition = m_transform.position;
		m_moveEndTime = a_endTime;
		// Duration is measured from the current play time. An end time at or before now gives 0 or
		// less, and the Clamp01 below then makes the dance start at once.
		m_moveDuration = a_endTime - m_manager.GetPlayTime();
		StartStateArrange();
	}

	/// ポーズ終了
	public void FinishPose()
	{
		StartStateFinishPose();
	}

	/// 配置へ遷移開始
	private void StartStateArrange()
	{
		m_state = State.Arrange;
	}

	/// 状態更新：配置
	private void UpdateStateArrange()
	{
		float leftTime = m_moveEndTime - m_manager.GetPlayTime();
		float endness = Mathf.Clamp01(leftTime / m_moveDuration);
		// Endness goes from 1 to 0, so the player moves from the start position to the target, both
		// in world space.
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
		m_animation.Play(m_animName_Dance);
	}

	/// ポーズ終了へ遷移開始
	private void StartStateFinishPose()
	{
		m_state = State.FinishPose;
		m_animation.Play(m_animName_Finish);
	}

	/// Awake() : Unity event function
	private void Awake()
	{
		m_transform = transform;
		// The manager is cached in Awake and used again in OnDestroy, so MOB_InGameManager must
		// exist before the player wakes.
		m_manager = MOB_InGameManager.GetInstance();
		m_manager.EntryPlayer(this);
	}

	/// OnDestroy() : Unity event function
	private void OnDestroy()
	{
		m_manager.RemovePlayer(this);
	}

	/// Start() : Unity event function
	void Start()
	{
		m_animation.Play(m_animName_Move);
	}

	/// Update() : Unity event function
	void Update()
	{
		// Only the Arrange state updates each frame. Playable, Dance and FinishPose are driven by
		// animation.
		switch (m_state)
		{
		case State.Arrange:
			UpdateStateArrange();
			break;
		}
	}

	/// 状態
	private enum State
	{
		/// プレイ可能
		Playable,
		/// 配置
		Arrange,
		/// ダンス
		Dance,
		/// ポーズ終了
		FinishPose,
	}
}
