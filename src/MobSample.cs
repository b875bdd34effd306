using UnityEngine;

public class MobSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		// Three full-width buttons, each 100 pixels tall, stacked from the top.
		if(GUI.Button(new Rect(0, 0, Screen.width, 100), "Hide Ad")){
			AdMobManager.instance.hide();
		}
		if(GUI.Button(new Rect(0, 100, Screen.width, 100), "Show Ad")){
			AdMobManager.instance.show();
		}
		if(GUI.Button(new Rect(0, 200, Screen.width, 100), "Refresh Ad")){
			AdMobManager.instance.refresh();
		}
	}
}
