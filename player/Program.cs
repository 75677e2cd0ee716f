// Runs the player: reads commands from standard input, one a line, until quit or the end of input.
using System;

public static class Program
{
	public static void Main()
	{
		Player.RealTime = true;
		Player.Start();
		string line;
		while (!Player.Done && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(Player.Run(line));
		}
	}
}
