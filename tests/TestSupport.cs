// Starts the game through the host, as `dotnet run --project host` does, with a save folder of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameRun
{
	public string DataPath;

	/// <summary>Boots the host at the scene, with a fresh save folder (or the one given) and the player signed in.</summary>
	public static GameRun Start(string scene = "Boot", string player = "player1", string dataPath = null)
	{
		GameRun run = new GameRun();
		run.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "mobtest-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("MOB_DATA_PATH", run.DataPath);
		Environment.SetEnvironmentVariable("MOB_PLAYER_ID", player);
		HostGame.Boot(scene);
		return run;
	}

	/// <summary>Carries out a typed command, giving what it printed.</summary>
	public List<string> Do(string command)
	{
		return HostGame.Execute(command);
	}

	/// <summary>The lines of `show` that begin with the prefix, without it.</summary>
	public List<string> Shown(string prefix)
	{
		return HostGame.Show().Where(l => l.StartsWith(prefix + ": ")).Select(l => l.Substring(prefix.Length + 2)).ToList();
	}
}
