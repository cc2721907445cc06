using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {
	// Each test: a fresh engine with the real scenes, PlayerPrefs in a temporary file, the main menu loaded
	public abstract class GameTest : IDisposable {
		/// <summary>
		/// GetTempFileName creates the file; it is deleted so PlayerPrefs start empty.
		/// </summary>
		readonly string prefs = Path.GetTempFileName ();
		readonly TextWriter console = Console.Out;
		readonly StringWriter output = new StringWriter ();

		// What the game printed: logs, ads shown, addresses opened
		protected string Output { get { return output.ToString (); } }

		protected GameTest () {
			// Redirected before the engine starts, so start-up output is captured too.
			Console.SetOut (output);
			File.Delete (prefs);
			Environment.SetEnvironmentVariable ("UNITY_PLAYERPREFS", prefs);
			// A fixed seed makes random amounts, such as the bonus pack's, repeat.
			UnityEngine.Random.InitState (1);
			Host.Start ();
			// One frame loads the main menu.
			Host.Frames (1);
		}

		public void Dispose () {
			Console.SetOut (console);
			File.Delete (prefs);
			// Runs after cleanup, so an engine error fails a test even when all its asserts
			// passed.
			Assert.Empty (Engine.errors);
		}

		protected static void Run (params string[] commands) {
			foreach (string c in commands) Host.Run (c);
		}
		protected static string Screen { get { return Host.Screen (); } }
		protected static Survival.PlayerController Player { get { return Survival.PlayerController.Instance; } }
		protected static Survival.Inventory Bag { get { return Player.inventory; } }
		/// <summary>
		/// Null when no object has the name; tests use this to assert that something is absent.
		/// </summary>
		protected static GameObject Find (string name) { return Engine.Objects.FirstOrDefault (g => g.name == name); }

		// New game through Loading, started from its start panel
		protected static void NewGame () {
			Run ("click NewGame", "wait 0.2", "click Start");
		}
	}
}
