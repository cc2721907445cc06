// Stand-in for the Unity engine: camera, audio, lights, particles, meshes, materials, textures, animator and navigation agent. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag ("MainCamera");
				return go == null ? null : go.GetComponent<Camera> ();
			}
		}
		Vector3 Local (Vector3 screen, float depth) {
			float t = (float)Math.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3 ((screen.x / Screen.width * 2 - 1) * t * aspect * depth, (screen.y / Screen.height * 2 - 1) * t * depth, depth);
		}
		public Ray ScreenPointToRay (Vector3 position) { return new Ray (transform.position, transform.rotation * Local (position, 1)); }
		public Vector3 ScreenToWorldPoint (Vector3 position) { return transform.position + transform.rotation * Local (position, position.z); }
	}

	public class Canvas : Behaviour { }

	public class Light : Behaviour {
		public float intensity = 1;
	}

	public class ParticleSystem : Component {
		public float emissionRate;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public bool isPlaying { get; private set; }
		// The clip of the last PlayOneShot
		public AudioClip lastOneShot { get; private set; }
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		public void Pause () { isPlaying = false; }
		public void PlayOneShot (AudioClip clip) { lastOneShot = clip; }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		public Color GetColor (string name) { return colors.TryGetValue (name, out Color c) ? c : Color.white; }
		public void SetColor (string name, Color color) { colors[name] = color; }
	}

	public class Renderer : Component {
		public Material[] materials = new Material[0];
		public bool enabled = true;
		/// <summary>
		/// Unity's material getter gives the renderer its own copy. This stub returns the shared
		/// instance itself, so a colour set through it reaches every holder, and sharedMaterial is
		/// the same object.
		/// </summary>
		public Material material {
			get { if (materials.Length == 0) materials = new[] { new Material () }; return materials[0]; }
			set { materials = new[] { value }; }
		}
		public Material sharedMaterial { get { return material; } }
	}

	public class MeshRenderer : Renderer {
		public bool receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		// Joins the meshes, each moved by its matrix, into this one
		public void CombineMeshes (CombineInstance[] combine) {
			vertices = combine.Where (c => c.mesh != null).SelectMany (c => c.mesh.vertices.Select (v => c.transform.MultiplyPoint3x4 (v))).ToArray ();
		}
	}

	public struct CombineInstance {
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Unity's mesh getter copies the shared mesh for this filter; here both names give the one
		/// object.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
		Texture2D () { }
		// Size read from a PNG's header; an empty texture otherwise
		internal static Texture2D FromPng (byte[] png) {
			if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return new Texture2D (0, 0);
			Func<int, int> be = i => png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
			return new Texture2D (be (16), be (20));
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		/// <summary>
		/// Rect and pivot are ignored here, while Unity cuts the sprite from that rect of the
		/// texture.
		/// </summary>
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, name = "sprite " + texture.width + "x" + texture.height };
		}
	}

	// An event of an animation clip: sent as a message after `time` seconds when its state plays or its bool parameter turns true
	public class AnimationEvent {
		public string stateName;
		public string functionName;
		public float time;
	}

	public class Animator : Behaviour {
		public List<AnimationEvent> events = new List<AnimationEvent> ();
		readonly Dictionary<string, float> floats = new Dictionary<string, float> ();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		readonly List<(AnimationEvent, float)> pending = new List<(AnimationEvent, float)> ();
		public string state { get; private set; }
		/// <summary>
		/// Always zero here, so no animation moves its object, unlike Unity's root motion.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }

		void Schedule (string name, bool replace) {
			if (replace) pending.Clear ();
			foreach (AnimationEvent e in events.Where (e => e.stateName == name)) pending.Add ((e, Time.time + e.time));
		}
		public void Play (string stateName, int layer, float normalizedTime) {
			state = stateName;
			Schedule (stateName, true);
		}
		public void SetBool (string name, bool value) {
			bool was = GetBool (name);
			bools[name] = value;
			if (value && !was) Schedule (name, false);
		}
		bool GetBool (string name) { return bools.TryGetValue (name, out bool b) && b; }
		public void SetFloat (string name, float value, float dampTime, float deltaTime) { floats[name] = value; }

		internal void Step () {
			foreach (var p in pending.ToList ()) {
				if (Time.time + 1e-4f < p.Item2) continue;
				pending.Remove (p);
				gameObject.SendMessage (p.Item1.functionName);
			}
		}
	}

	// Walks its transform straight to the destination (no navigation mesh here)
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public Vector3 destination { get; private set; }
		bool hasPath;
		public Vector3 desiredVelocity {
			get {
				if (!hasPath || !enabled) return Vector3.zero;
				Vector3 d = destination - transform.position;
				d.y = 0;
				return d.magnitude <= Math.Max (stoppingDistance, 0.01f) ? Vector3.zero : d.normalized * speed;
			}
		}
		public bool SetDestination (Vector3 target) {
			destination = target;
			hasPath = true;
			return true;
		}
		/// <summary>
		/// updateRotation is never read, so the transform is never turned, while Unity's agent
		/// turns it when the flag is set.
		/// </summary>
		internal void Step () {
			if (!updatePosition) return;
			Vector3 v = desiredVelocity * Time.deltaTime, d = destination - transform.position;
			d.y = 0;
			if (v.magnitude > d.magnitude) v = d;
			transform.position += v;
		}
	}
}

namespace UnityEngine.Rendering {
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Advertisements {
	// Stand-in for the Unity Ads service: always ready, shows nothing, reports a finished view
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		public static bool IsReady (string placementId) { return true; }
		public static void Show (string placementId) { Show (placementId, null); }
		public static void Show (string placementId, ShowOptions options) {
			Console.WriteLine ("[ad] " + placementId);
			if (options != null && options.resultCallback != null) options.resultCallback (ShowResult.Finished);
		}
	}
}
