/*
 * Plain holder for save data: BGM and SE option flags, both on by default, and the list of
 * purchased content ids.
 */
using System.Collections.Generic;

using LitJson;

/*
 * ゲームのセーブロード
 */
public class MOB_SaveDataSystem
{
	public bool mOptionBGM = true;
	public bool mOptionSE	= true;
	
	public List<int> mPurchasedContents = new List<int>();

	public bool GetOptionBGM()
	{
		return this.mOptionBGM;
	}

	public void SetOptionBGM(bool flag)
	{
		this.mOptionBGM = flag;
	}

	public bool GetOptionSE()
	{
		return this.mOptionSE;
	}
	
	public void SetOptionSE(bool flag)
	{
		this.mOptionSE = flag;
	}

	public List<int> GetPurchasedContents()
	{
		return mPurchasedContents;
	}

	public bool SetPurchasedContent(int unlock_content_id)
	{
		bool insert = false;
		// Adds an id only if absent and reports whether it did. Adding 5 twice returns true, then
		// false, and the list holds 5 once.
		if(!mPurchasedContents.Exists((int c) => { return c == unlock_content_id; })) {
			mPurchasedContents.Add(unlock_content_id);
			insert = true;
		}

		return insert;
	}
}
