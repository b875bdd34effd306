using UnityEngine;
/// ノートMOBパラメーター
public class MOB_InGameNoteMobParam : ScriptableObject
{
	/// スペシャルか
	public bool special;
	/// タップノートか
	public bool tap;
	/// アニメーション_walk
	public string animName_walk = string.Empty;
	/// アニメーション_hit
	public string animName_hit = string.Empty;
	/// アニメーション_miss
	public string animName_miss = string.Empty;
	/// アニメーション_skip
	public string animName_skip = string.Empty;
	/// アニメーション_dance
	public string animName_dance = string.Empty;
	/// アニメーション_finish
	public string animName_finish = string.Empty;
	/// 名前キーワード
	public string nameKeyword = string.Empty;
	/// 名前最大値
	public int nameMax = 25;
}
