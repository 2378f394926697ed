using System;
using System.IO;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Does Unity's part: registers the scenes, loads the first script command's scene (Menu when
	/// there is none) and runs the command script given, or standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = data;
			Scenes.Register();

			TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			Commands commands = new Commands(Console.Out);
			string first = script.ReadLine();
			if (first == null || !first.Trim().StartsWith("scene ")) commands.Run("scene Menu");
			if (first != null) commands.Run(first);
			commands.RunScript(script);
			return 0;
		}
	}
}
