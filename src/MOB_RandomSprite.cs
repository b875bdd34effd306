/*
 * On Start, replaces its UISprite's sprite with a name picked at random from the inspector list
 * SpriteName.
 */
using UnityEngine;
using System.Collections.Generic;

public class MOB_RandomSprite : MonoBehaviour {

	[SerializeField]private List<string> SpriteName;
	
	UISprite m_base;
	
	// Use this for initialization
	void Start () {
		m_base = base.gameObject.GetComponent<UISprite>();
		if(m_base == null) {
			Debug.LogError("UISprite not found");
		}
		else {
			this.UpdateSprite();
		}
	}

	private void UpdateSprite()
	{
		if(m_base == null) {
			return;
		}
		
		m_base.spriteName = "UI_Common_ButtonBase" + Random.Range(0, 2);
		// Integer Random.Range excludes the upper bound, so with 3 names the index is 0, 1 or 2.
		int i = Random.Range(0, SpriteName.Count);
		m_base.spriteName = SpriteName[i];
	
	}
}
