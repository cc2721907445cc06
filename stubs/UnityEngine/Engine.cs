// Stand-in for the Unity engine: the player loop, scenes, coroutines, time, input, application, saved preferences, resources, logging and web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	// The host's side of the engine: what Unity's player does with scenes, prefabs and frames
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Object> destroyQueue = new List<Object> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object> ();
		static bool loading;
		static float fixedTime;
		internal static string pendingScene;
		internal static AsyncOperation asyncLoad;

		public static string sceneName { get; private set; }
		public static bool quit { get; internal set; }
		public static readonly List<Exception> errors = new List<Exception> ();

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }

		// Builds a prefab: kept out of the scene, registered under its Resources path when it has one
		public static GameObject Prefab (string path, Func<GameObject> build) {
			bool was = loading;
			loading = true;
			GameObject go = build ();
			loading = was;
			MakeAsset (go);
			if (path != null) resources[path] = go;
			return go;
		}
		static void MakeAsset (GameObject go) {
			go.asset = true;
			objects.Remove (go);
			foreach (Transform t in go.transform.children) MakeAsset (t.gameObject);
		}

		// Everything back to a fresh start: no objects, no scenes, no prefabs, time 0
		public static void Reset () {
			foreach (GameObject go in objects.ToList ()) DestroyNow (go);
			objects.Clear ();
			destroyQueue.Clear ();
			coroutines.Clear ();
			scenes.Clear ();
			resources.Clear ();
			errors.Clear ();
			pendingScene = null;
			asyncLoad = null;
			sceneName = null;
			quit = false;
			fixedTime = 0;
			Time.time = 0;
			Time.timeScale = 1;
			Input.Clear ();
			PlayerPrefs.Reload ();
		}

		public static IEnumerable<GameObject> Objects { get { return objects.Where (g => !g.destroyed).ToList (); } }

		internal static void Register (GameObject go) { objects.Add (go); }

		internal static void Awake (Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || loading || c.gameObject.asset || !c.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Bind (mb);
			Call (mb.awake);
		}
		internal static void AwakeTree (GameObject go) {
			if (!go.activeInHierarchy || go.asset) return;
			foreach (Component c in go.components.ToList ()) Awake (c);
			foreach (Transform t in go.transform.children.ToList ()) AwakeTree (t.gameObject);
		}
		internal static void Created (GameObject go) { AwakeTree (go); }

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static MethodInfo Method (Type type, string name) {
			if (methods.TryGetValue ((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof (MonoBehaviour); t = t.BaseType)
				m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (x => x.Name == name && x.GetParameters ().Length <= 1);
			return methods[(type, name)] = m;
		}
		static Action Bound (MonoBehaviour mb, string name) {
			MethodInfo m = Method (mb.GetType (), name);
			return m == null || m.GetParameters ().Length > 0 ? null : () => m.Invoke (mb, null);
		}
		static void Bind (MonoBehaviour mb) {
			mb.awake = Bound (mb, "Awake");
			mb.start = Bound (mb, "Start");
			mb.update = Bound (mb, "Update");
			mb.fixedUpdate = Bound (mb, "FixedUpdate");
		}

		static void Call (Action a) {
			if (a == null) return;
			try {
				a ();
			} catch (Exception e) {
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				errors.Add (inner);
				Console.WriteLine ("[exception] " + inner);
			}
		}

		// Sends a message to every script on the object, as SendMessage and the engine's messages do
		internal static void Send (GameObject go, string name, object arg = null) {
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour> ().ToList ()) {
				if (mb.destroyed) continue;
				MethodInfo m = Method (mb.GetType (), name);
				if (m != null) Call (() => m.Invoke (mb, m.GetParameters ().Length == 0 ? null : new[] { arg }));
			}
		}

		static List<MonoBehaviour> Live () {
			return objects.Where (g => !g.destroyed && g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ())
				.Where (m => !m.destroyed && m.enabled && m.awoken).ToList ();
		}
		internal static List<T> LiveComponents<T> () where T : Component {
			return objects.Where (g => !g.destroyed && g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).Where (c => !c.destroyed).ToList ();
		}

		// One frame of 0.02 s: Start, fixed steps, Update, animation and navigation, coroutines, destruction, scene change
		public static void Frame () {
			Input.NextFrame ();
			// Every frame is 0.02 s of game time, not the real elapsed time as in Unity. At
			// timeScale 1 the loop below runs exactly one fixed step, at 2 it runs two, and at 0
			// none.
			Time.unscaledDeltaTime = Time.fixedDeltaTime;
			StartNew ();
			fixedTime += Time.fixedDeltaTime * Time.timeScale;
			while (fixedTime >= Time.fixedDeltaTime - 1e-5f) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in Live ()) if (!mb.destroyed && mb.started) Call (mb.fixedUpdate);
				Physics.Step ();
			}
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour mb in Live ()) if (!mb.destroyed && mb.started) Call (mb.update);
			foreach (Animator a in LiveComponents<Animator> ()) if (a.enabled) { a.Step (); Send (a.gameObject, "OnAnimatorMove"); }
			foreach (NavMeshAgent n in LiveComponents<NavMeshAgent> ()) if (n.enabled) n.Step ();
			RunCoroutines ();
			FlushDestroyed ();
			if (asyncLoad != null) asyncLoad.Advance ();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				LoadScene (s);
			}
			// Start comes before the first frame is shown
			StartNew ();
		}

		static void StartNew () {
			foreach (MonoBehaviour mb in Live ())
				if (!mb.started) { mb.started = true; Call (mb.start); }
		}

		public static void LoadScene (string name) {
			foreach (GameObject go in objects.ToList ()) if (!go.transform.root.gameObject.keep) DestroyNow (go);
			coroutines.RemoveAll (c => c.owner.destroyed);
			asyncLoad = null;
			sceneName = name;
			int first = objects.Count;
			loading = true;
			scenes[name] ();
			loading = false;
			foreach (GameObject go in objects.Skip (first).ToList ()) if (go.transform.parent == null) AwakeTree (go);
		}

		static void FlushDestroyed () {
			List<Object> queue = destroyQueue.ToList ();
			destroyQueue.Clear ();
			foreach (Object o in queue) DestroyNow (o);
		}
		static void DestroyNow (Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				foreach (Transform t in go.transform.children.ToList ()) DestroyNow (t.gameObject);
				if (go.transform.parent != null) go.transform.parent.children.Remove (go.transform);
				foreach (Component c in go.components) c.destroyed = true;
				objects.Remove (go);
				go.destroyed = true;
			} else if (o is Component c && !(c is Transform)) {
				c.gameObject.components.Remove (c);
				c.destroyed = true;
			} else if (!(o is Component)) {
				o.destroyed = true;
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push (routine);
			coroutines.Add (co);
			Step (co);
			return co;
		}
		static void Step (Coroutine co) {
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek ();
				bool more;
				try {
					more = top.MoveNext ();
				} catch (Exception e) {
					errors.Add (e);
					Console.WriteLine ("[exception] " + e);
					more = false;
					co.stack.Clear ();
				}
				if (!more) {
					if (co.stack.Count > 0) co.stack.Pop ();
					continue;
				}
				if (top.Current is IEnumerator e2) { co.stack.Push (e2); continue; }
				co.wait = top.Current;
				if (co.wait is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}
		static void RunCoroutines () {
			foreach (Coroutine co in coroutines.ToList ()) {
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				if (co.done) { coroutines.Remove (co); continue; }
				object w = co.wait;
				bool ready = w == null || (w is WaitForSeconds && Time.time >= co.waitUntil - 1e-4f)
					|| (w is AsyncOperation op && op.isDone) || (w is WWW www && www.Wait ()) || (w is Coroutine c && c.done);
				if (ready) Step (co);
			}
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float unscaledDeltaTime { get; internal set; } = 0.02f;
		/// <summary>
		/// Fixed at 0.02 with no setter, unlike Unity, where the fixed timestep can be changed.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		static HashSet<KeyCode> down = new HashSet<KeyCode> (), up = new HashSet<KeyCode> (), pending = new HashSet<KeyCode> ();
		public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains (key); }
		// The host presses a key: down in the next frame, up in the one after
		public static void PressKey (KeyCode key) { pending.Add (key); }
		internal static void NextFrame () {
			up = down;
			down = pending;
			pending = new HashSet<KeyCode> ();
		}
		internal static void Clear () { down.Clear (); up.Clear (); pending.Clear (); }
	}

	public static class Screen {
		/// <summary>
		/// Always 1280 by 720, unlike Unity, which reports the actual screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Application {
		public static string bundleIdentifier { get; set; } = "";
		public static string companyName { get; set; } = "";
		public static void LoadLevel (string name) { Engine.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync (string name) { return Engine.asyncLoad = new AsyncOperation { scene = name }; }
		public static void Quit () { Console.WriteLine ("[quit]"); Engine.quit = true; }
		public static void OpenURL (string url) { Console.WriteLine ("[open url] " + url); }
	}

	public class AsyncOperation {
		internal string scene;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation { get; set; } = true;
		// Loads in steps over a few frames, up to 0.9 until the scene may be activated
		internal void Advance () {
			// Unlike Unity's background load, progress only moves when the frame calls this: 0.3,
			// 0.6, then 0.9. The scene loads in that third frame if activation is allowed;
			// otherwise progress stays at 0.9.
			progress = Mathf.Min (0.9f, progress + 0.3f);
			if (progress >= 0.9f && allowSceneActivation) {
				Engine.LoadScene (scene);
				progress = 1;
				isDone = true;
			}
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine ("[log] " + message); }
		public static void LogError (object message) { Console.WriteLine ("[error] " + message); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> values;
		/// <summary>
		/// Values live in a tab-separated text file, named by the UNITY_PLAYERPREFS variable or
		/// else playerprefs.txt, and every Set or DeleteAll rewrites it at once. Unity keeps them
		/// in platform storage and writes them on Save or quit.
		/// </summary>
		static string Path { get { return Environment.GetEnvironmentVariable ("UNITY_PLAYERPREFS") ?? "playerprefs.txt"; } }

		internal static void Reload () { values = null; }
		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (Path))
						foreach (string line in File.ReadAllLines (Path)) {
							int tab = line.IndexOf ('\t');
							if (tab > 0) values[Unescape (line.Substring (0, tab))] = Unescape (line.Substring (tab + 1));
						}
				}
				return values;
			}
		}
		static string Escape (string s) { return s.Replace ("\\", "\\\\").Replace ("\n", "\\n").Replace ("\r", "\\r").Replace ("\t", "\\t"); }
		static string Unescape (string s) {
			var sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append (c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
				} else sb.Append (s[i]);
			}
			return sb.ToString ();
		}
		static void Write () { File.WriteAllLines (Path, Values.Select (p => Escape (p.Key) + "\t" + Escape (p.Value))); }

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static int GetInt (string key, int defaultValue) { return Values.TryGetValue (key, out string v) && int.TryParse (v, out int i) ? i : defaultValue; }
		public static string GetString (string key, string defaultValue) { return Values.TryGetValue (key, out string v) ? v : defaultValue; }
		public static void SetInt (string key, int value) { Values[key] = value.ToString (); Write (); }
		public static void SetString (string key, string value) { Values[key] = value; Write (); }
		public static void DeleteAll () { Values.Clear (); Write (); }
	}

	public static class Resources {
		// Missing art and sound: a blank placeholder named by its path
		public static T Load<T> (string path) where T : Object {
			Object o = Load (path);
			// Unity returns null for a missing asset. This stub instead makes one of these three
			// kinds through a parameterless constructor, even a non-public one, and caches it, so
			// later loads of the path return the same object.
			if (o == null && (typeof (T) == typeof (Sprite) || typeof (T) == typeof (AudioClip) || typeof (T) == typeof (Texture2D))) {
				o = (Object)Activator.CreateInstance (typeof (T), true);
				o.name = path;
				Engine.resources[path] = o;
			}
			if (o is GameObject go && typeof (Component).IsAssignableFrom (typeof (T))) return go.GetComponent<T> ();
			return o as T;
		}
		public static Object Load (string path) { return Engine.resources.TryGetValue (path, out Object o) ? o : null; }
	}

	public class WWW {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (5) };
		readonly System.Threading.Tasks.Task<byte[]> task;
		public WWW (string url) {
			task = http.GetByteArrayAsync (url);
		}
		internal bool Wait () {
			// Blocks the frame until the request ends or the five-second timeout passes, and
			// swallows any failure; a failed request then reads as no bytes. Unity's WWW downloads
			// without blocking.
			try { task.Wait (); } catch (Exception) { }
			return true;
		}
		public byte[] bytes { get { Wait (); return task.IsCompletedSuccessfully ? task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString (bytes); } }
		public Texture2D texture { get { return Texture2D.FromPng (bytes); } }
	}
}
