// Stand-in for the Unity engine: UI graphics, buttons, pointer event triggers and events. Nothing is drawn; the host reads them as text.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> listeners = new List<UnityAction> ();
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void RemoveAllListeners () { listeners.Clear (); }
		public void Invoke () { foreach (UnityAction a in listeners.ToArray ()) a (); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>> ();
		public void AddListener (UnityAction<T0> call) { listeners.Add (call); }
		public void RemoveAllListeners () { listeners.Clear (); }
		public void Invoke (T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray ()) a (arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData { }

	public enum EventTriggerType { PointerDown, PointerUp }

	public class EventTrigger : Behaviour {
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry {
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent ();
		}
		public List<Entry> triggers = new List<Entry> ();

		// A pointer event on this object, as the event system sends it
		public void Raise (EventTriggerType type) {
			foreach (Entry e in triggers.ToArray ()) if (e.eventID == type) e.callback.Invoke (new BaseEventData ());
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Type type;
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Button : Behaviour {
		public class ButtonClickedEvent : Events.UnityEvent { }
		/// <summary>
		/// Unity invokes onClick when a pointer clicks an active, interactable button, but nothing
		/// in this stub raises it, and there is no interactable check.
		/// </summary>
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
	}
}
