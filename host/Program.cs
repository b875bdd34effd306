// The host's start: `dotnet run --project host [-- SCENE]`, then one command a line on standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		HostGame.Boot(args.Length > 0 ? args[0] : "Boot");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
			{
				break;
			}
			foreach (string output in HostGame.Execute(line))
			{
				Console.WriteLine(output);
			}
		}
		return 0;
	}
}
