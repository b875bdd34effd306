// Stand-in for the AdMob plug-in's AdMobManager: one banner that remembers whether it shows.
using UnityEngine;

public class AdMobManager
{
	static AdMobManager s_instance;

	static AdMobManager()
	{
		Engine.Resetting += () => s_instance = null;
	}

	/// <summary>The manager, created on first use.</summary>
	public static AdMobManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AdMobManager();
			}
			return s_instance;
		}
	}

	/// <summary>True while the banner is shown.</summary>
	public bool isShowing { get; private set; }

	/// <summary>How many times the banner's ad was reloaded.</summary>
	public int refreshCount { get; private set; }

	public void show()
	{
		isShowing = true;
	}

	public void hide()
	{
		isShowing = false;
	}

	public void refresh()
	{
		refreshCount++;
	}
}
