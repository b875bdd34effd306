// The host: plays Unity's part. Registers every scene and asset, runs frames and carries out typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class HostGame
{
	/// <summary>Starts the game afresh at the named scene.</summary>
	public static void Boot(string scene = "Boot")
	{
		Engine.Reset();
		SystemScenes.Register();
		OutGameScenes.Register();
		InGameScenes.Register();
		Engine.LoadScene(scene);
	}

	/// <summary>Carries out one typed command and gives the lines it prints.</summary>
	public static List<string> Execute(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return new List<string>();
		}
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "wait":
				float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
				Engine.Run(seconds);
				return new List<string> { "waited " + arg + " s" };
			case "click":
				(string name, int which) = Numbered(arg);
				return new List<string> { Click(name, which) };
			case "mouse":
				Engine.PressMouse();
				Engine.Step();
				return new List<string> { "mouse down" };
			case "touch":
				string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Engine.SetTouch(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				Engine.Step();
				return new List<string> { "touch at " + xy[0] + " " + xy[1] };
			case "release":
				Engine.ReleaseTouch();
				Engine.Step();
				return new List<string> { "touch released" };
			case "gui":
				(string caption, int nth) = Numbered(arg);
				Engine.PressGui(caption, nth);
				Engine.Step();
				return new List<string> { "pressed gui " + caption + (nth > 1 ? " #" + nth : string.Empty) };
			case "show":
				return Show();
			case "player":
				Environment.SetEnvironmentVariable("MOB_PLAYER_ID", arg.Length > 0 ? arg : null);
				return new List<string> { "player for the next sign-in: " + (arg.Length > 0 ? arg : "none") };
			default:
				return new List<string> { "unknown command: " + words[0] };
		}
	}

	/// <summary>Splits "NAME N" into the name and N (1 when no number ends it).</summary>
	static (string, int) Numbered(string arg)
	{
		int space = arg.LastIndexOf(' ');
		if (space > 0 && int.TryParse(arg.Substring(space + 1), out int n))
		{
			return (arg.Substring(0, space), n);
		}
		return (arg, 1);
	}

	/// <summary>Clicks the nth active UI object of that name (in creation order), through the UI cameras.</summary>
	public static string Click(string name, int nth = 1)
	{
		GameObject go = Engine.SceneObjects.Where(o => o.name == name && o.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
		if (go == null)
		{
			return "no active object named " + name;
		}
		if (!UICamera.Click(go))
		{
			return "locked: " + name + " ignored the click";
		}
		Engine.Step();
		return "clicked " + name;
	}

	/// <summary>What the screen shows, one line an item.</summary>
	public static List<string> Show()
	{
		List<string> lines = new List<string>();
		foreach (string scene in Engine.LoadedScenes)
		{
			lines.Add("scene: " + scene);
		}
		List<GameObject> live = Engine.SceneObjects.Where(o => o.activeInHierarchy).ToList();
		foreach (GameObject go in live)
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled)
			{
				lines.Add("label: " + label.text);
			}
			if (go.GetComponent<UIButton>() != null)
			{
				lines.Add("button: " + go.name);
			}
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled)
			{
				lines.Add("sprite: " + sprite.spriteName);
			}
			MOB_PopupController popup = go.GetComponent<MOB_PopupController>();
			if (popup != null)
			{
				lines.Add("popup: " + ((UILabel)Build.Get(popup, "m_main")).text);
			}
		}
		foreach (string box in Engine.GuiBoxes)
		{
			lines.Add("gui: " + box);
		}
		foreach (string button in Engine.GuiButtons)
		{
			lines.Add("gui: " + button);
		}
		lines.Add("ad: " + (AdMobManager.instance.isShowing ? "shown" : "hidden"));
		lines.Add("indicator: " + (Handheld.IndicatorShown ? "shown" : "hidden"));
		foreach (string id in AudioController.PlayingIds)
		{
			lines.Add("sound: " + id);
		}
		return lines;
	}
}
