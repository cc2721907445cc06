// The host's part of Unity: runs the frames, takes typed commands and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Survival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {
	/// <summary>
	/// Drives the game one Engine frame at a time and reads it back only through the objects that
	/// are visible.
	/// </summary>
	public static class Host {
		// A fresh engine with the game's scenes and prefabs, the main menu loaded
		public static void Start () {
			// Order matters here: the engine is reset, then the scenes are registered, and only
			// then is MainMenu loaded by its name.
			Engine.Reset ();
			Scenes.Register ();
			Engine.LoadScene ("MainMenu");
		}

		public static void Frames (int count) {
			// Stops early once Engine.quit is set, so fewer than count frames may run.
			for (int i = 0; i < count && !Engine.quit; ++i) Engine.Frame ();
		}

		static bool Visible (GameObject go) {
			// An object counts as visible only if it and each of its ancestors are active and no
			// Canvas along the way is disabled.
			for (Transform t = go.transform; t != null; t = t.parent) {
				Canvas c = t.gameObject.GetComponent<Canvas> ();
				if (!t.gameObject.activeSelf || (c != null && !c.enabled)) return false;
			}
			return true;
		}
		static IEnumerable<GameObject> Shown () {
			var result = new List<GameObject> ();
			Action<Transform> walk = null;
			// Walks depth first from each root, and a hidden object's whole subtree is skipped.
			walk = t => {
				if (!Visible (t.gameObject)) return;
				result.Add (t.gameObject);
				foreach (Transform child in t) walk (child);
			};
			foreach (GameObject go in Engine.Objects.Where (g => g.transform.parent == null)) walk (go.transform);
			return result;
		}
		static T Find<T> (string name) where T : Component {
			// Returns the first visible object with that name that has a T. Hidden objects with
			// the same name are never matched.
			return Shown ().Where (g => g.name == name).Select (g => g.GetComponent<T> ()).FirstOrDefault (c => c != null);
		}

		// Runs one command; returns false to stop
		public static bool Run (string line) {
			// Splits the line into the command and the rest; "goto 50 35 60" gives "goto" and "50
			// 35 60".
			string[] words = line.Trim ().Split (new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			string arg = words.Length > 1 ? words[1].Trim () : "";
			// Words that are not numbers become NaN, so each command can reject them.
			float[] numbers = arg.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select (s => float.TryParse (s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray ();
			switch (words[0]) {
			case "click":
				Button button = Find<Button> (arg);
				if (button == null) { Console.WriteLine ("no active button " + arg); return true; }
				button.onClick.Invoke ();
				break;
			case "press":
			case "release":
				EventTrigger trigger = Find<EventTrigger> (arg);
				if (trigger == null) { Console.WriteLine ("no active trigger " + arg); return true; }
				trigger.Raise (words[0] == "press" ? EventTriggerType.PointerDown : EventTriggerType.PointerUp);
				break;
			case "key":
				if (!Enum.TryParse (arg, out KeyCode key)) { Console.WriteLine ("no key " + arg); return true; }
				// One frame runs while the key is pressed, and the closing frame in Run follows
				// it.
				Input.PressKey (key);
				Frames (1);
				break;
			case "wait":
				if (numbers.Length != 1 || float.IsNaN (numbers[0])) { Console.WriteLine ("wait SECONDS"); return true; }
				// Seconds become frames at the fixed step, minus one because Run ends with one
				// more frame. With a fixedDeltaTime of 0.02, 1 s gives 49 frames here plus 1
				// after.
				Frames (Mathf.Max (0, (int)Math.Round (numbers[0] / Time.fixedDeltaTime) - 1));
				break;
			case "turn":
			case "goto":
				// Both commands act on the player, so they fail in scenes without a
				// PlayerController.
				if (PlayerController.Instance == null) { Console.WriteLine ("no player here"); return true; }
				if (words[0] == "turn" && numbers.Length == 1 && !float.IsNaN (numbers[0])) {
					PlayerController.Instance.GetComponent<FirstPersonController> ().SetYRotation (numbers[0]);
				} else if (words[0] == "goto" && numbers.Length == 3 && !numbers.Any (float.IsNaN)) {
					PlayerController.Instance.transform.position = new Vector3 (numbers[0], numbers[1], numbers[2]);
				} else {
					Console.WriteLine ("turn DEGREES | goto X Y Z");
					return true;
				}
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine ("commands: click NAME, press NAME, release NAME, key NAME, wait SECONDS, turn DEGREES, goto X Y Z, quit");
				return true;
			}
			// Each accepted command is followed by one frame, so its effects show on the screen
			// printed next.
			Frames (1);
			return !Engine.quit;
		}

		// The screen as text: the scene, active buttons with their text, other texts, filled images, sounds playing
		public static string Screen () {
			var sb = new StringBuilder ();
			sb.AppendLine ("== " + Engine.sceneName + " ==");
			List<GameObject> shown = Shown ().ToList ();
			var buttonTexts = new HashSet<Text> ();
			foreach (GameObject go in shown) {
				Button b = go.GetComponent<Button> ();
				if (b == null) continue;
				// The button's first Text (its label) is printed with the button and kept out of
				// the plain texts below.
				Text t = go.GetComponentInChildren<Text> ();
				if (t != null) buttonTexts.Add (t);
				sb.AppendLine ("[" + go.name + "] " + (t != null ? t.text : ""));
			}
			foreach (GameObject go in shown) {
				Text t = go.GetComponent<Text> ();
				if (t != null && !buttonTexts.Contains (t) && t.text != "") sb.AppendLine (t.text);
				Image i = go.GetComponent<Image> ();
				// Only enabled Filled images, the bars, are printed, each with its fill to two
				// decimals.
				if (i != null && i.type == Image.Type.Filled && i.enabled) sb.AppendLine (go.name + ": " + i.fillAmount.ToString ("F2", CultureInfo.InvariantCulture));
			}
			// Sounds are checked on every object, whether it is shown or not.
			foreach (GameObject go in Engine.Objects) {
				AudioSource a = go.GetComponent<AudioSource> ();
				if (a != null && a.isPlaying && !a.mute && a.clip != null)
					sb.AppendLine ("(sound " + a.clip.name + ", volume " + a.volume.ToString ("F2", CultureInfo.InvariantCulture) + ")");
			}
			return sb.ToString ();
		}
	}

	public static class Program {
		public static void Main () {
			Host.Start ();
			Host.Frames (1);
			Console.Write (Host.Screen ());
			string line;
			// Echoes each input line, runs it, and prints the screen. A quit still prints one last
			// screen before the loop stops.
			while ((line = Console.ReadLine ()) != null) {
				Console.WriteLine ("> " + line);
				bool go = Host.Run (line);
				Console.Write (Host.Screen ());
				if (!go) break;
			}
		}
	}
}
