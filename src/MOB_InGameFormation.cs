/*
 * Holds a formation's slot transforms and its line heads. SetPosition moves a shared pivot,
 * SetMoveLimit splits one movement range among the heads so they stay m_interval apart, and the
 * place getters hand out ordinary and leader slots by index.
 */
using UnityEngine;

/// <summary>
/// フォーメーション.
/// </summary>
[AddComponentMenu("InGame/Formation")]
public class MOB_InGameFormation : MonoBehaviour
{
	[SerializeField] private Transform m_pivot;
	[SerializeField] private MOB_InGameFormationLineHead[] m_headList;
	[SerializeField] private Transform[] m_placeOrder;
	[SerializeField] private Transform[] m_specialPlaceOrder;
	[SerializeField] private Vector3 m_interval = Vector3.zero;

	/// <summary>
	/// 座標.
	/// </summary>
	public void SetPosition(Vector3 a_position)
	{
		m_pivot.position = a_position;
	}

	/// <summary>
	/// 移動制限.
	/// </summary>
	public void SetMoveLimit(Vector3 a_min, Vector3 a_max)
	{
		for (int i = 0; i < m_headList.Length; ++i)
		{
			// Head i's lower bound is raised by i intervals and its upper bound is lowered by the
			// number of heads after it; with three heads, interval (1,0,0) and an x range of
			// 0..10, the heads get 0..8, 1..9 and 2..10.
			Vector3 min = a_min + (m_interval * i);
			Vector3 max = a_max - (m_interval * (m_headList.Length - i - 1));
			m_headList[i].SetMoveLimit(min, max);
		}
	}

	/// <summary>
	/// フォーメーションの場所の最大数を返します.
	/// </summary>
	public int GetPlaceNum()
	{
		return m_placeOrder.Length;
	}

	/// <summary>
	/// フォーメーションの場所を取得.
	/// </summary>
	public Transform GetPlace(int a_index)
	{
		// An out-of-range index logs an error and returns null, so callers must check the result.
		if (a_index < 0 || m_placeOrder.Length <= a_index)
		{
			Debug.LogError("Out of Place = " + a_index);
			return null;
		}
		return m_placeOrder[a_index];
	}

	/// <summary>
	/// (隊長用)フォーメーションの場所の最大数を返します.
	/// </summary>
	public int GetSpecialPlaceNum()
	{
		return m_specialPlaceOrder.Length;
	}

	/// <summary>
	/// (隊長用)フォーメーションの場所を取得.
	/// </summary>
	public Transform GetSPPlace(int a_index)
	{
		if (a_index < 0 || m_specialPlaceOrder.Length <= a_index)
		{
			Debug.LogError("Out of Place = " + a_index);
			return null;
		}
		return m_specialPlaceOrder[a_index];
	}

	// Use this for initialization
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update()
	{
	}
}
