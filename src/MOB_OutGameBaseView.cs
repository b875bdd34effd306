/*
 * Out-game view base: Awake calls the overridable Initialize for subclass setup.
 */
using UnityEngine;


public class MOB_OutGameBaseView : MonoBehaviour
{
	protected virtual void Initialize(){}

	private void Awake(){
		this.Initialize();
	}
}
