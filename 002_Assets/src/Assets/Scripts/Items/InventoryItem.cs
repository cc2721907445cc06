namespace Survival {
	/// <summary>
	/// Item in the bag: a stack of resources or building parts (plural), or an individual item (map, weapon, lit torch)
	/// </summary>
	public class InventoryItem {
		public Items.ItemType type;
		public bool plural;
		public int Count;

		/// <summary>
		/// Button of the item in the bag
		/// </summary>
		public InventoryItemUI ui;
	}

	/// <summary>
	/// Individual torch with its burn time
	/// </summary>
	public class TorchInventoryItem : InventoryItem {
		public float torchTime;
		public float torchTimer;
	}
}
