using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// One run of the game from a fresh start: its own saves folder, seeded random numbers, the
	/// example's scenes driven with the commands a user types. Everything printed, the game's log
	/// included, is collected.
	/// </summary>
	public sealed class Play : IDisposable
	{
		readonly StringWriter output = new StringWriter();
		readonly Commands commands;
		readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		public Play(string scene = "Game", int seed = 1)
		{
			EngineHost.Reset();
			Scenes.Register();
			Debug.output = output.WriteLine;
			DataHolder.Instance = new DataHolder();
			DataHolder.isPaused = false;
			DataHolder.isDragging = false;
			DataHolder.SharedStashGold = 0;
			DataHolder.keys = new UserKeys();
			DataHolder.savesPath = Path.Combine(folder, "Saves");
			commands = new Commands(output);
			Run("seed " + seed, "scene " + scene);
		}

		public string SavesPath { get { return DataHolder.savesPath; } }
		public Player Player { get { return DataHolder.Instance.player; } }

		/// <summary>
		/// Runs the commands and returns what they printed.
		/// </summary>
		public string Run(params string[] lines)
		{
			int start = output.GetStringBuilder().Length;
			foreach (string line in lines) commands.Run(line);
			return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
		}

		public string Show(string path) { return Run("show " + path); }

		/// <summary>
		/// A new game of that class ("Warrior", "Wizard", "Rogue") started from the Menu scene.
		/// </summary>
		public void NewGame(string name, string playerClass)
		{
			Run("click Canvas/MainMenu/NewGameButton", "type Canvas/NewGameMenu/NameField " + name,
				"click Canvas/NewGameMenu/" + playerClass + "Button", "click Canvas/NewGameMenu/PlayButton", "frames 2");
		}

		public GameObject Find(string path) { return Commands.Find(path); }

		public T Find<T>(string path) { return Commands.Find(path).GetComponent<T>(); }

		public void Dispose()
		{
			Debug.output = Console.WriteLine;
			EngineHost.Reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}

		/// <summary>
		/// No script or engine error was logged.
		/// </summary>
		public void NoErrors()
		{
			Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
		}
	}
}
