// Stand-in for NGUI's UICamera: the event settings of a UI camera, and Click, the host's way to tap a UI object through them.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	/// <summary>The input in use; this stand-in is driven by taps.</summary>
	public static ControlScheme currentScheme = ControlScheme.Touch;

	/// <summary>The camera that took the event being sent.</summary>
	public static UICamera current;

	public LayerMask eventReceiverMask = -1;
	public bool allowMultiTouch = true;

	/// <summary>
	/// Taps go: false when go is not active in the hierarchy or no enabled, active UICamera's
	/// eventReceiverMask holds its layer; else sends OnPress(true), OnPress(false), OnClick and returns true.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		UICamera taker = null;
		foreach (UICamera cam in FindObjectsOfType<UICamera>())
		{
			if (cam.enabled && cam.gameObject.activeInHierarchy && (cam.eventReceiverMask.value & (1 << go.layer)) != 0)
			{
				taker = cam;
				break;
			}
		}
		if (taker == null)
		{
			return false;
		}
		current = taker;
		try
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			current = null;
		}
		return true;
	}
}
