// The Unity player's part (stand-in): reads the commands of standard input until quit.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
				break;
		}
		return 0;
	}
}
