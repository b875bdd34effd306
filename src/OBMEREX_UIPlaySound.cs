/*
 * Plays the sound audioId when a widget event matches the selected trigger. The Custom trigger has
 * no event that plays it; it sounds only through the public Play method.
 */
using UnityEngine;


[AddComponentMenu( "OBMEREX/System/Audio/OBMEREX_PlaySound" )]
public class OBMEREX_UIPlaySound : MonoBehaviour
{

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
	}

	public  string  audioId ;
	public  Trigger trigger ;

	bool mIsOver = false;

	void OnHover (bool isOver)
	{
		if (trigger == Trigger.OnMouseOver)
		{
			// Repeated hover states are ignored only for the OnMouseOver trigger, so the same
			// entry isn't played twice.
			if (mIsOver == isOver) return;
			mIsOver = isOver;
		}
		
		if (enabled)
		{
			if (isOver && (trigger == Trigger.OnMouseOver) ||
			    !isOver && (trigger == Trigger.OnMouseOut))
			{

				OBMEREX_AudioManager.Play( audioId );
				
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (trigger == Trigger.OnPress)
		{
			// mIsOver doubles as the pressed flag here, so a repeated press report plays nothing.
			if (mIsOver == isPressed) return;
			mIsOver = isPressed;
		}
		
		if (enabled)
		{
			if (isPressed && (trigger == Trigger.OnPress) ||
			    !isPressed && (trigger == Trigger.OnRelease))
			{

				OBMEREX_AudioManager.Play( audioId );
				
			}
		}
	}
	
	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick)
		{

			OBMEREX_AudioManager.Play( audioId );
		}
	}
	
	void OnSelect (bool isSelected)
	{
		// Deselection always goes to OnHover. Selection goes there only under the controller
		// scheme, where it plays like a hover.
		if (enabled && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
		{
			OnHover(isSelected);
		}
	}

	public void Play()
	{
		OBMEREX_AudioManager.Play( audioId );
	}
}
