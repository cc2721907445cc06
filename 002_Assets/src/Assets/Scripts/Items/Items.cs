using UnityEngine;

namespace Survival {
	/// <summary>
	/// Item types and their pictures
	/// </summary>
	public class Items {
		public enum ItemType {
			Wood,
			Stone,
			Leaf,
			Meat,
			Grill,
			Pumpkin,
			Map,
			Dagger,
			Hammer,
			Axe,
			Spear,
			Bow,
			Torch,
			Bonfire,
			Floor,
			Wall,
			WallWindow,
			WallDoor,
			Roof,
			Door,
			PumpkinGarden
		}

		/// <summary>
		/// Picture of the item (the same folder the action button loads from)
		/// </summary>
		public static Sprite SpriteOfItem (ItemType type) {
			return Resources.Load<Sprite> ("Inventory/Pics/" + type.ToString ());
		}
	}
}
