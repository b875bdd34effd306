/*
 * Makes an object trail its parent transform, easing toward the offset it had at Start; it runs in
 * LateUpdate so the parent has already moved this frame.
 */
using UnityEngine;

/// <summary>
/// フォーメーション隊列の子供.
/// </summary>
[AddComponentMenu("InGame/FormationLineChild")]
public class MOB_InGameFormationLineChild : MonoBehaviour
{
	[SerializeField] private Transform m_parent;
	[SerializeField] private float m_speed;
	private Transform m_transform;
	private Vector3 m_offset;
	private float m_distance;

	// Use this for initialization
	private void Start()
	{
		m_transform = this.transform;
		m_offset = m_transform.position - m_parent.position;
		m_distance = m_offset.magnitude;
	}
	
	// Update is called once per frame
	private void LateUpdate()
	{
		Vector3 pos = m_transform.position;

		// Speed 4, delta 0.02 and distance 2 give a rate of 0.04, moving 4% of the remaining gap;
		// a zero distance uses 1 and snaps.
		float rate = m_distance > 0.0f ? (m_speed * Time.deltaTime) / m_distance : 1.0f;
		pos = Vector3.Lerp(pos, m_parent.transform.position + m_offset, rate);
		
		m_transform.position = pos;
	}
}
