/*
 * A note object that exposes the player locator and indexed lists of mob and leader-mob locators,
 * and registers itself with the game manager for as long as it exists.
 */
using UnityEngine;

/// <summary>
/// [ゲーム] ゴール.
/// </summary>
public class MOB_InGameGoal : MOB_InGameNoteObject
{
	[SerializeField] private Transform m_playerLocator;
	[SerializeField] private Transform[] m_mobLocatorList;
	[SerializeField] private Transform[] m_specialMobLocatorList;
	
	/// <summary>
	/// プレイヤーの配置位置を返します.
	/// </summary>
	public Transform GetPlayerLocator()
	{
		return m_playerLocator;
	}

	/// <summary>
	/// モブの配置位置を返します.
	/// </summary>
	public Transform GetMobLocator(int a_index)
	{
		// Unlike the formation getters, an out-of-range index returns null without logging.
		if (a_index < 0 || m_mobLocatorList.Length <= a_index)
		{
			return null;
		}
		return m_mobLocatorList[a_index];
	}
	
	/// <summary>
	/// モブの配置位置の数を返します.
	/// </summary>
	public int GetMobLocatorCount()
	{
		return m_mobLocatorList.Length;
	}

	/// <summary>
	/// 特殊(隊長モブ)の配置位置を返します.
	/// </summary>
	public Transform GetSpecialMobLocator(int a_index)
	{
		if (a_index < 0 || m_specialMobLocatorList.Length <= a_index)
		{
			return null;
		}
		return m_specialMobLocatorList[a_index];
	}
	
	/// <summary>
	/// 特殊(隊長モブ)の配置位置の数を返します.
	/// </summary>
	public int GetSpecialMobLocatorCount()
	{
		return m_specialMobLocatorList.Length;
	}
	
	/// <summary>
	/// Base Awake runs first, then the goal is entered with the manager; OnDestroy mirrors this
	/// with RemoveGoal.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// ゴールを登録.
		MOB_InGameManager.GetInstance().EntryGoal(this);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// ゴールから削除.
		MOB_InGameManager.GetInstance().RemoveGoal(this);
	}
	
	/// <summary>
	/// These overrides don't call base, so the base class's Start and Update logic does not run for
	/// goals.
	/// </summary>
	protected override void Start()
	{
	}
	
	protected override void Update()
	{
	}
}
