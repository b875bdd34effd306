/*
 * Base class for notes that scroll in time. The manager sets a note's time, height and type
 * through Setup. Each UpdatePosition then maps these values to a local position through the
 * manager and raises frame-in or frame-out callbacks when visibility changes. Subclasses override
 * the z calculation, the callbacks, or UpdatePosition itself.
 */
using UnityEngine;
/// ノートオブジェクト
[AddComponentMenu("InGame/NoteObject")]
public class MOB_InGameNoteObject : MonoBehaviour
{
	/// 位置スナップ用のスナップ間隔
	[SerializeField]
	private float m_snapInterval;
	/// 管理者
	protected MOB_InGameNoteObjectManager m_manager;
	/// トランスフォーム
	protected Transform m_transform;
	/// ノート時間
	protected float m_noteTime;
	/// ノートの高さ
	protected float m_noteHeight;
	/// ノートオブジェクトの種類
	protected int m_noteObjectType;
    /// 表示フラグ
    protected VisibleFlag m_visibleFlag;
    /// Awake() : Unity event function
    protected virtual void Awake()
    {
        m_transform = transform;
    }

    /// OnDestroy() : Unity event function
    protected virtual void OnDestroy() { }
	/// Start() : Unity event function
	protected virtual void Start() { }
	/// Update() : Unity event function
	protected virtual void Update() { }

	/// 設定
	public virtual void Setup(MOB_InGameNoteObjectManager a_manager, float a_noteTime, float a_noteHeight, int a_noteObjectType)
	{
		m_manager = a_manager;
		m_noteTime = a_noteTime;
		m_noteHeight = a_noteHeight;
		m_noteObjectType = a_noteObjectType;           
	}

	/// 初期化
	public virtual void Initialize()
	{
		// Invalid matches neither test result, so the following UpdatePosition always runs one
		// frame callback, which sets the object's active state.
		m_visibleFlag = VisibleFlag.Invalid;
		UpdatePosition();
	}
	
	/// ノートタイム取得
	public float GetNoteTime()
	{
		return m_noteTime;
	}

	/// ノートの高さ取得
	public float GetNoteHeight()
	{
		return m_noteHeight;
	}

	/// ノートオブジェクトの種類取得
	public int GetNoteObjectKind()
	{
		return m_noteObjectType;
	}
	/// 位置情報取得
	public virtual Vector3 GetPosition()
	{
        return m_transform.localPosition;
	}

	/// 描画範囲内か
	public bool IsInFrame()
	{
		return m_visibleFlag == VisibleFlag.Visible;
	}

	/// 位置更新
	public virtual void UpdatePosition()
	{
		Vector3 pos = default(Vector3);
        pos.x = m_manager.CalcNoteObjectPositionX(m_noteTime);
		if (m_snapInterval > 0)
		{
			// Snaps down to a multiple of the interval: with an interval of 4, x 10.7 becomes 8
			// and x -1.5 becomes -4. An interval of 0 or less turns snapping off. The frame test
			// below uses the snapped x.
			pos.x = Mathf.Floor(pos.x / m_snapInterval) * m_snapInterval;
		}
		pos.y = m_manager.CalcNoteObjectPositionY(m_noteHeight);
		pos.z = CalcNoteObjectPositionZ();
		VisibleFlag visibleFlag = (m_manager.IsInFrame(pos.x) ? VisibleFlag.Visible : VisibleFlag.Invisible);
		// Out of frame, the object is not moved and keeps its last in-frame position.
		if (visibleFlag == VisibleFlag.Visible)
		{
            m_transform.localPosition = pos;
        }
		// Callbacks fire only when visibility changes, not on every update.
		if (visibleFlag != m_visibleFlag)
		{
			m_visibleFlag = visibleFlag;
			switch (m_visibleFlag)
			{
			case VisibleFlag.Visible:	// 範囲内に入った
				OnNoteObjetFrameIn();
				break;
			case VisibleFlag.Invisible:	// 範囲外に出た
				OnNoteObjetFrameOut();
				break;
			}
		}
	}

	/// Ｚ位置計算
	protected virtual float CalcNoteObjectPositionZ()
	{
		return 0.0f;
	}

	/// 画面内に入った
	protected virtual void OnNoteObjetFrameIn()
	{
		gameObject.SetActive(true);
	}

	/// 画面内から出た
	protected virtual void OnNoteObjetFrameOut()
	{
		gameObject.SetActive(false);
	}

	/// 表示フラグ
	protected enum VisibleFlag
	{
		/// 無効
		Invalid,
		/// 表示
		Visible,
		/// 非表示
		Invisible,
	}
}
