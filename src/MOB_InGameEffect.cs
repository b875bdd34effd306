using UnityEngine;

/// <summary>
/// エフェクト.
/// </summary>
[AddComponentMenu("MOB/InGame/Effect")]
public class MOB_InGameEffect : MonoBehaviour
{
	[SerializeField] ParticleSystem[] m_particleList;
	[SerializeField] Animation[] m_animationList;
	[SerializeField] Vector3 m_offset = Vector3.zero;
	[SerializeField] string m_audioId = string.Empty;
	Transform m_parent = null;
	bool m_isParentKept = false;
	FinishedCallback m_finishedCallback = null;

	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(Vector3 a_position)
	{
		Play(a_position, null);
	}

	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(Vector3 a_position, FinishedCallback a_callback)
	{
		this.gameObject.SetActive(true);

		this.transform.position = a_position + m_offset;

		_Play(a_callback);
	}

	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(Transform a_locator)
	{
		Play(a_locator, null);
	}

	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(Transform a_locator, FinishedCallback a_callback)
	{
		this.gameObject.SetActive(true);

		// The first parented play remembers the original parent (none at the scene root) so Stop
		// can restore it; later replays keep that first parent rather than the current locator.
		if (m_isParentKept == false)
		{
			m_parent = this.transform.parent;
			m_isParentKept = true;
		}
		this.transform.parent = a_locator;
		// Offset is applied in the locator's local space, so it rotates and scales with the
		// locator.
		this.transform.localPosition = m_offset;

		_Play(a_callback);
	}

	/// <summary>
	/// 内部 再生.
	/// </summary>
	private void _Play(FinishedCallback a_callback)
	{
		// パーティクル
		for (int i = 0; i < m_particleList.Length; ++i)
		{
			m_particleList[i].Clear();
			// Simulate は具体的な値で指定しないと値が不定っぽくパーティクルの再生時に止まらないのでND.
			m_particleList[i].Simulate(0.005f);
			m_particleList[i].Play();
		}
		// アニメーション
		for (int i = 0; i < m_animationList.Length; ++i)
		{
			m_animationList[i].Rewind();
			m_animationList[i].Play();
		}
		// The callback is stored after playback starts and replaces any earlier one without
		// calling it.
		m_finishedCallback = a_callback;

		// 効果音.
		if (string.IsNullOrEmpty(m_audioId) == false)
		{
			OBMEREX_AudioManager.Play(m_audioId);
		}
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public void Stop()
	{
		// The callback runs before particles and animations are stopped, while the effect is still
		// active and parented.
		if (m_finishedCallback != null)
		{
			m_finishedCallback(this);
		}

		// パーティクル
		for (int i = 0; i < m_particleList.Length; ++i)
		{
			m_particleList[i].Stop();
			m_particleList[i].Clear();
		}
		// アニメーション
		for (int i = 0; i < m_animationList.Length; ++i)
		{
			m_animationList[i].Stop();
		}
		// 親へ戻す.
		if (m_isParentKept == true)
		{
			this.transform.parent = m_parent;
			m_parent = null;
			m_isParentKept = false;
		}
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 再生中かどうか見る.
	/// </summary>
	public bool IsPlaying()
	{
		// パーティクル
		for (int i = 0; i < m_particleList.Length; ++i)
		{
			if (m_particleList[i].isPlaying == true)
			{
				return true;
			}
		}
		// アニメーション
		for (int i = 0; i < m_animationList.Length; ++i)
		{
			if (m_animationList[i].isPlaying == true)
			{
				return true;
			}
		}
		return false;
	}

	private void Awake()
	{
		// Empty arrays let the loops run without null checks when nothing was assigned in the
		// inspector.
		if (m_particleList == null)
		{
			m_particleList = new ParticleSystem[0];
		}
		if (m_animationList == null)
		{
			m_animationList = new Animation[0];
		}
	}

	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
		// With no particles and no animations this is false at once, so such an effect stops on
		// its first Update after Play.
		if (IsPlaying() == false)
		{
			Stop();
		}
	}

	/// <summary>
	/// 終了コールバック.
	/// </summary>
	public delegate void FinishedCallback(MOB_InGameEffect a_effect);
}
