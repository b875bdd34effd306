/*
 * Keeps a line head at its Start offset from the pivot, clamped each frame into the box the
 * formation sets through SetMoveLimit.
 */
using UnityEngine;

/// <summary>
/// フォーメーション隊列の先頭用.
/// </summary>
[AddComponentMenu("InGame/FormationLineHead")]
public class MOB_InGameFormationLineHead : MonoBehaviour
{
	[SerializeField] private Transform m_pivot;
	private Transform m_transform;
	private Vector3 m_offset;
	private Vector3 m_moveLimitMin = Vector3.zero;
	private Vector3 m_moveLimitMax = Vector3.zero;

	/// <summary>
	/// 制限.
	/// </summary>
	public void SetMoveLimit(Vector3 a_min, Vector3 a_max)
	{
		m_moveLimitMin = a_min;
		m_moveLimitMax = a_max;
	}


	// Use this for initialization
	private void Start()
	{
		m_transform = this.transform;
		m_offset = m_transform.position - m_pivot.position;
	}
	
	// Update is called once per frame
	private void Update()
	{
		Vector3 pos = m_pivot.position + m_offset;

		// Clamps per axis with Max applied last, so min wins where it exceeds max; before
		// SetMoveLimit both limits are zero, pinning every axis to 0.
		pos = Vector3.Min(pos, m_moveLimitMax);
		pos = Vector3.Max(pos, m_moveLimitMin);

		m_transform.position = pos;
	}
}
