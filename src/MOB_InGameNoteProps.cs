using UnityEngine;
/// ノートプロップ
[AddComponentMenu("InGame/NoteProps")]
public class MOB_InGameNoteProps : MonoBehaviour
{
	/// モデル
	public GameObject m_model;
	/// Animatorコンポーネント
	public Animator m_animator;
	/// アニメーション
	public string m_animName_Pop = string.Empty;

	/// 周期（秒）
	public float m_cycle = 0.5f;
	/// 初期化
	public void Initialize()
	{
		m_model.gameObject.SetActive(false);
	}

	/// 表示されているか
	public bool IsActive()
	{
		return gameObject.activeInHierarchy;
	}

	/// 表示開始
	public void Show(float a_playTime)
	{
		if (m_model.activeSelf)
		{
			return;
		}
		// The prop shows only within 0.034 s of a cycle boundary, so with a 0.5 s cycle a play
		// time of 1.02 shows it and 1.1 does not. Calls away from the beat do nothing.
		float time = a_playTime % m_cycle;
		if ((0.034f < time) && (time < m_cycle - 0.034f))
		{
			return;
		}
		m_model.gameObject.SetActive(true);
		if (m_animator != null)
		{
			m_animator.Play(m_animName_Pop);
		}
	}

	/// 非表示開始
	public void Hide()
	{
		if (!m_model.gameObject.activeSelf)
		{
			return;
		}
		m_model.gameObject.SetActive(false);
	}

	/// 位置取得
	public Vector3 GetPosition()
	{
		return transform.position;
	}

	/// Awake() : Unity event function
	private void Awake()
	{
		// It registers in Awake, so the prop is listed with the manager even if it starts
		// inactive.
		MOB_InGameManager.GetInstance().EntryNoteProps(this);
	}

	/// OnDestroy() : Unity event function
	private void OnDestroy()
	{
		MOB_InGameManager.GetInstance().RemoveNoteProps(this);
	}

	/// Start() : Unity event function
	private void Start()
	{
	}

	/// Update() : Unity event function
	private void Update()
	{
	}
}
