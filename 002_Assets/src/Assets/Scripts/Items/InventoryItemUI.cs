using UnityEngine;
using UnityEngine.UI;

namespace Survival {
	/// <summary>
	/// Button of an item in the bag: clicking it uses the item
	/// </summary>
	public class InventoryItemUI : MonoBehaviour {
		public Inventory playerInventory;
		public InventoryItem item;
		public Text label;

		bool _used;

		/// <summary>
		/// Shows that the item is in hand
		/// </summary>
		public bool used {
			get {
				return _used;
			}
			set {
				_used = value;
				Refresh ();
			}
		}

		public void Refresh () {
			label.text = item.type.ToString () + (item.plural ? " " + item.Count.ToString () : string.Empty) + (_used ? " (in hand)" : string.Empty);
		}

		public void OnClick () {
			playerInventory.UseItem (item);
		}
	}
}
