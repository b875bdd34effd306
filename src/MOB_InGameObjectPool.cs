/*
 * Keeps a fixed set of prefab copies for reuse, treating an inactive GameObject as free. Create
 * fills the pool and must run before any other method. Pop and PopComponent hand out the next free
 * object in round-robin order but do not activate it. The caller has to activate it, or the same
 * object comes back on the next pop.
 */
using UnityEngine;
/// インゲームオブジェクトプール
public class MOB_InGameObjectPool<Type> where Type : Component
{
	/// 生成処理デリゲート
	public delegate Object InstantiateDelegate(Object a_original);

	/// プール
	private PoolObject[] m_pool;
	/// 次のポップオブジェクトインデックス
	private int m_nextPopObjectIndex;

	/// 生成
	public void Create(GameObject a_asset, int a_capacity)
	{
		Create(a_asset, a_capacity, true);
	}

	/// 生成
	public void Create(GameObject a_asset, int a_capacity, bool a_isActive)
	{
		Create(Object.Instantiate, a_asset, a_capacity, a_isActive);
	}

	/// 生成
	public void Create(InstantiateDelegate a_delegate, Object a_original, int a_capacity)
	{
		Create(a_delegate, a_original, a_capacity, true);
	}

	/// 生成
	public void Create(InstantiateDelegate a_delegate, Object a_original, int a_capacity, bool a_isActive)
	{
		m_pool = new PoolObject[a_capacity];
		for (int i = 0; i < a_capacity; ++i)
		{
			m_pool[i] = new PoolObject();
			m_pool[i].go = a_delegate(a_original) as GameObject;
			// Caches the component once, so PopComponent does not have to search the object on
			// each pop.
			m_pool[i].component = m_pool[i].go.GetComponent<Type>();
			m_pool[i].go.SetActive(a_isActive);
		}
	}

	/// ポップ
	private PoolObject _Pop()
	{
		int index = -1;
		// Checks every slot once, starting at the next index and wrapping around, for the first
		// inactive object.
		for (int i = 0; i < m_pool.Length; ++i)
		{
			int checkIndex = (m_nextPopObjectIndex + i) % m_pool.Length;
			PoolObject poolObject = m_pool[checkIndex];
			if (!poolObject.go.activeSelf)
			{
				index = checkIndex;
				break;
			}
		}
		if (index == -1)
		{
			// When every object is active, the one at the next index is handed out even though it
			// is in use.
			index = m_nextPopObjectIndex;
		}
		// Example: capacity 4, next index 2, only slot 1 inactive. Slots 2, 3 and 0 are skipped,
		// slot 1 is returned, and the next index becomes 2.
		m_nextPopObjectIndex = (index + 1) % m_pool.Length;
		return m_pool[index];
	}

    /// ポップ
    public GameObject Pop() { return _Pop().go; }

	/// ポップ
	public Type PopComponent() { return _Pop().component; }

	/// ゲームオブジェクト取得
	public GameObject GetGameObject(int a_index) { return m_pool[a_index].go; }

	/// コンポーネント取得
	public Type GetComponent(int a_index) { return m_pool[a_index].component; }

	/// 数
	public int Count { get { return m_pool.Length; } }

	/// 親設定
	public void SetParent(Transform a_parent)
	{
		for (int i = 0; i < m_pool.Length; ++i)
		{
			Transform trans = m_pool[i].go.transform;
			// 親変更時にコンポーネントをずれないようにする
			Vector3 localPosition = trans.localPosition;
			Quaternion localRotation = trans.localRotation;
			Vector3 localScale = trans.localScale;
			trans.parent = a_parent;
			trans.localPosition = localPosition;
			trans.localRotation = localRotation;
			trans.localScale = localScale;
		}
	}

	/// 文字列に変換
	public override string ToString()
	{
		// Lists the next index, then each object's name and active flag, one per line.
		string text = "next : " + m_nextPopObjectIndex + "\n";
		for (int i = 0; i < m_pool.Length; ++i)
		{
			text += m_pool[i].go.name + " = " + m_pool[i].go.activeSelf + "\n";
		}
		return text;
	}

	/// プールオブジェクト
	private class PoolObject
	{
		/// ゲームオブジェクト
		public GameObject go;
		/// コンポーネント
		public Type component;
	}
}
