// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage (AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	[AttributeUsage (AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		static bool IsNull (Object o) { return (object)o == null || o.destroyed; }
		public static bool operator == (Object a, Object b) { return IsNull (a) ? IsNull (b) : (object)a == (object)b; }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object ob ? this == ob : o == null && IsNull (this); }
		public override int GetHashCode () { return base.GetHashCode (); }
		public override string ToString () { return name; }

		public static void Destroy (Object obj) { if (!IsNull (obj)) Engine.destroyQueue.Add (obj); }
		/// <summary>
		/// Marks the root of the object's hierarchy to be kept, whereas Unity honours this call
		/// only for root objects and warns when it is given a child.
		/// </summary>
		public static void DontDestroyOnLoad (Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate (Object original) { return Clone (original, null, Quaternion.identity); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Clone (original, null, Quaternion.identity); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Clone (original, position, rotation); }

		// Clones a whole hierarchy with its components' serialized field values; references inside it point at the clone
		static Object Clone (Object original, Vector3? position, Quaternion rotation) {
			if (IsNull (original)) throw new ArgumentException ("The Object you want to instantiate is null.");
			// Any Object that is neither a GameObject nor a Component is returned as it is,
			// whereas Unity's Instantiate also makes a copy of such objects, for example a
			// ScriptableObject.
			if (!(original is GameObject) && !(original is Component)) return original;
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = CloneTree (src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map.ToList ())
				if (pair.Key is Component c && !(c is Transform))
					Serializer.CopyFields (c, (Component)pair.Value, map);
			if (position.HasValue) {
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			Engine.Created (copy);
			return map[original];
		}

		static GameObject CloneTree (GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject (src.name, src.transform is RectTransform ? new[] { typeof (RectTransform) } : new Type[0]);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			if (src.transform is RectTransform r) ((RectTransform)go.transform).sizeDelta = r.sizeDelta;
			go.transform.SetLocal (src.transform.localPosition, src.transform.localRotation, src.transform.localScale);
			if (parent != null) go.transform.SetParentLocal (parent);
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				map[c] = go.Attach (c.GetType ());
			}
			foreach (Transform child in src.transform.children) CloneTree (child.gameObject, go.transform, map);
			return go;
		}
	}

	// Copies fields as Unity's serializer would
	static class Serializer {
		static bool IsEngineType (Type t) { return t.Assembly == typeof (Object).Assembly; }

		static bool Serialized (FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof (Delegate).IsAssignableFrom (f.FieldType)) return false;
			return f.IsPublic || f.IsDefined (typeof (SerializeField), false);
		}

		public static bool SerializableClass (Type t) {
			return t.IsClass && !t.IsAbstract && t != typeof (string) && !typeof (Object).IsAssignableFrom (t) && !IsEngineType (t)
				&& t.IsDefined (typeof (SerializableAttribute), false) && t.GetConstructor (Type.EmptyTypes) != null;
		}

		static IEnumerable<FieldInfo> Fields (Type t, Type stop) {
			for (; t != null && t != stop; t = t.BaseType)
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// A new script's null serialized lists, arrays, strings and serializable classes start empty
		public static void FillDefaults (object obj, int depth = 0) {
			if (depth > 4 || IsEngineType (obj.GetType ())) return;
			foreach (var f in Fields (obj.GetType (), typeof (MonoBehaviour))) {
				if (!Serialized (f) || f.GetValue (obj) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof (string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance (t.GetElementType (), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) v = Activator.CreateInstance (t);
				else if (SerializableClass (t)) { v = Activator.CreateInstance (t); FillDefaults (v, depth + 1); }
				if (v != null) f.SetValue (obj, v);
			}
		}

		public static void CopyFields (object src, object dst, Dictionary<Object, Object> map) {
			bool engine = IsEngineType (src.GetType ());
			foreach (var f in Fields (src.GetType (), engine ? typeof (Component) : typeof (MonoBehaviour))) {
				if (f.IsStatic || (!engine && !Serialized (f))) continue;
				if (engine && typeof (UnityEngine.Events.UnityEventBase).IsAssignableFrom (f.FieldType)) continue;
				f.SetValue (dst, CopyValue (f.GetValue (src), map, engine));
			}
		}

		static object CopyValue (object v, Dictionary<Object, Object> map, bool engine) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue (o, out Object m) ? m : o;
			Type t = v.GetType ();
			if (t.IsArray) {
				Array a = (Array)v, b = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue (CopyValue (a.GetValue (i), map, engine), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
				IList l = (IList)Activator.CreateInstance (t);
				foreach (object e in (IList)v) l.Add (CopyValue (e, map, engine));
				return l;
			}
			if (!engine && SerializableClass (t)) {
				object c = Activator.CreateInstance (t);
				CopyFields (v, c, map);
				return c;
			}
			// Values of any other type, such as a Dictionary, end up shared by reference between
			// the original and the clone, whereas Unity does not serialize them and the clone
			// keeps its own initial value.
			return v;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool keep, asset;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, new Type[0]) { }
		public GameObject (string name, params Type[] components) {
			this.name = name;
			transform = components.Contains (typeof (RectTransform)) ? new RectTransform () : new Transform ();
			transform.gameObject = this;
			this.components.Add (transform);
			Engine.Register (this);
			foreach (Type t in components) if (t != typeof (RectTransform)) AddComponent (t);
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Deactivating only clears the flag, whereas Unity also sends OnDisable to the scripts in
		/// the object's hierarchy.
		/// </summary>
		public void SetActive (bool value) {
			if (activeSelf == value) return;
			activeSelf = value;
			if (value) Engine.AwakeTree (this);
		}

		internal Component Attach (Type t) {
			Component c = (Component)Activator.CreateInstance (t, true);
			c.gameObject = this;
			if (c is MonoBehaviour) Serializer.FillDefaults (c);
			components.Add (c);
			return c;
		}

		public Component AddComponent (Type t) {
			Component c = Attach (t);
			Engine.Awake (c);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public T GetComponent<T> () {
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default (T);
		}
		public Component GetComponent (string type) {
			return components.FirstOrDefault (c => c.GetType ().Name == type && !c.destroyed);
		}
		public T GetComponentInChildren<T> () {
			T t = activeInHierarchy ? GetComponent<T> () : default (T);
			if (t != null) return t;
			foreach (Transform child in transform.children) {
				t = child.gameObject.GetComponentInChildren<T> ();
				if (t != null) return t;
			}
			return default (T);
		}
		/// <summary>
		/// Inactive objects are searched as well, whereas Unity's GetComponentInParent skips
		/// inactive objects by default.
		/// </summary>
		public T GetComponentInParent<T> () {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T> ();
				if (c != null) return c;
			}
			return default (T);
		}
		public void SendMessage (string methodName) { Engine.Send (this, methodName); }

		/// <summary>
		/// A tag that is not defined just gives null here, whereas Unity throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) {
			return Engine.objects.FirstOrDefault (g => g.tag == tag && !g.destroyed && g.activeInHierarchy);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public Component GetComponent (string type) { return gameObject.GetComponent (type); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public T GetComponentInParent<T> () { return gameObject.GetComponentInParent<T> (); }
		public void SendMessage (string methodName) { gameObject.SendMessage (methodName); }
	}

	public class Behaviour : Component {
		/// <summary>
		/// Setting this only changes a flag and calls neither OnEnable nor OnDisable, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object wait;
		internal float waitUntil;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal Action awake, start, update, fixedUpdate;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine); }
		/// <summary>
		/// If the method is not found, m is null and the call throws, whereas Unity logs an error
		/// instead.
		/// </summary>
		public Coroutine StartCoroutine (string methodName) {
			MethodInfo m = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine ((IEnumerator)m.Invoke (this, null));
		}
	}

	public class Transform : Component, IEnumerable {
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform par;
		internal readonly List<Transform> children = new List<Transform> ();

		internal void SetLocal (Vector3 p, Quaternion r, Vector3 s) { lp = p; lr = r; ls = s; }
		internal void SetParentLocal (Transform p) { par = p; p.children.Add (this); }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale (par.lossyScale, ls); } }

		public Vector3 position {
			get { return par == null ? lp : par.TransformPoint (lp); }
			set { lp = par == null ? value : par.InverseTransformPoint (value); }
		}
		public Quaternion rotation {
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse (par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }

		public Transform parent {
			get { return par; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (par != null) par.children.Remove (this);
				par = value;
				if (par != null) par.children.Add (this);
				position = p;
				rotation = r;
				Vector3 ps = par == null ? Vector3.one : par.lossyScale;
				ls = new Vector3 (s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		public Transform root { get { return par == null ? this : par.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint (Vector3 p) { return position + rotation * Vector3.Scale (lossyScale, p); }
		public Vector3 TransformPoint (float x, float y, float z) { return TransformPoint (new Vector3 (x, y, z)); }
		public Vector3 InverseTransformPoint (Vector3 p) {
			Vector3 v = Quaternion.Inverse (rotation) * (p - position), s = lossyScale;
			return new Vector3 (v.x / s.x, v.y / s.y, v.z / s.z);
		}
		public Vector3 InverseTransformDirection (Vector3 d) { return Quaternion.Inverse (rotation) * d; }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS (lp, lr, ls);
				return par == null ? m : par.localToWorldMatrix * m;
			}
		}

		public void LookAt (Vector3 target) { LookAt (target, Vector3.up); }
		public void LookAt (Vector3 target, Vector3 worldUp) {
			Vector3 d = target - position;
			if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation (d, worldUp);
		}
		public void Rotate (float x, float y, float z) { localRotation = lr * Quaternion.Euler (x, y, z); }
		public void Rotate (Vector3 e) { Rotate (e.x, e.y, e.z); }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2 (100, 100);
	}
}
