/*
 * Keeps the player's items as one list of InventoryItem entries, each paired with a button made
 * through the game's InventoryUI. Stackable goods are held as a single plural entry per type, read
 * and written through GetPluralItemCount and SetPluralItemCount. SetPluralItemCount creates the
 * entry on the first positive count and drops it once the count reaches zero or below. Other items
 * are added one at a time by AddIndividualItem. Every new entry passes through AddItem, so
 * Game.Instance.inventoryUI must be set before anything is added. UseItem routes a click on an
 * item's button by type to the player's hands, the building mode, eating or the map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Survival {
	/// <summary>
	/// Player's bag
	/// </summary>
	public class Inventory : MonoBehaviour {
		/// <summary>
		/// Plural stacks and individual items share this list, and FindPluralItem only ever matches
		/// the plural ones.
		/// </summary>
		public List<InventoryItem> inventory = new List<InventoryItem> ();

		/// <summary>
		/// Burn time of a new torch
		/// </summary>
		public float torchTime = 120f;

		/**
		 * Satiety of a portion of food
		 */
		public float grillSatiety = 0.3f;
		public float pumpkinSatiety = 0.2f;
		public float meatSatiety = 0.1f;

		/// <summary>
		/// Returns the first plural entry of the type, or null. SetPluralItemCount reuses a found
		/// entry rather than adding a second one for the same type.
		/// </summary>
		InventoryItem FindPluralItem (Items.ItemType type) {
			return inventory.Find (i => i.plural && i.type == type);
		}

		public int GetPluralItemCount (Items.ItemType type) {
			InventoryItem item = FindPluralItem (type);
			return item != null ? item.Count : 0;
		}

		/// <summary>
		/// Sets the stack's count: adds the stack if missing, removes it at 0
		/// </summary>
		public void SetPluralItemCount (Items.ItemType type, int count) {
			InventoryItem item = FindPluralItem (type);
			// A count of zero or less removes the stack. For example, eating the last of 1 meat
			// calls this with 0, which drops the entry and destroys its button.
			if (count <= 0) {
				if (item != null) {
					DropItem (item);
				}
				return;
			}
			if (item == null) {
				// AddItem refreshes the label while Count is still 0, so the Refresh at the end of
				// this method is what shows the real count.
				item = new InventoryItem ();
				item.type = type;
				item.plural = true;
				AddItem (item);
			}
			item.Count = count;
			item.ui.Refresh ();
		}

		public InventoryItem AddIndividualItem (Items.ItemType type) {
			InventoryItem item;
			// Only torches get a TorchInventoryItem, and each starts with a full timer equal to
			// torchTime (120 s unless changed).
			if (type == Items.ItemType.Torch) {
				TorchInventoryItem torch = new TorchInventoryItem ();
				torch.torchTime = torchTime;
				torch.torchTimer = torchTime;
				item = torch;
			} else {
				item = new InventoryItem ();
			}
			item.type = type;
			item.Count = 1;
			AddItem (item);
			return item;
		}

		/// <summary>
		/// Removes the entry and destroys its button; the null check covers an entry that has no
		/// button.
		/// </summary>
		public void DropItem (InventoryItem item) {
			inventory.Remove (item);
			if (item.ui != null) {
				Destroy (item.ui.gameObject);
			}
		}

		void AddItem (InventoryItem item) {
			inventory.Add (item);
			InventoryUI inventoryUI = Game.Instance.inventoryUI;
			// The button's GameObject is named after the item type, and AddItem later reads its
			// first child as the Text label.
			GameObject button = inventoryUI.CreateButton (inventoryUI.itemsParent, item.type.ToString (), string.Empty);
			button.GetComponent<Image> ().sprite = Items.SpriteOfItem (item.type);
			item.ui = button.AddComponent<InventoryItemUI> ();
			item.ui.playerInventory = this;
			item.ui.item = item;
			item.ui.label = button.transform.GetChild (0).GetComponent<Text> ();
			item.ui.Refresh ();
			button.GetComponent<Button> ().onClick.AddListener (item.ui.OnClick);
		}

		/// <summary>
		/// Uses the item: takes out a weapon or a torch, starts building, eats, reads the map
		/// </summary>
		public void UseItem (InventoryItem item) {
			PlayerController player = PlayerController.Instance;
			switch (item.type) {
			case Items.ItemType.Dagger: player.TakeOutDagger (item); break;
			case Items.ItemType.Hammer: player.TakeOutHammer (item); break;
			case Items.ItemType.Axe: player.TakeOutAxe (item); break;
			case Items.ItemType.Spear: player.TakeOutSpear (item); break;
			case Items.ItemType.Bow: player.TakeOutBow (item); break;
			// A torch taken from the stack is split off: the stack loses one, and a new individual
			// torch with a full timer goes into the hand. The stack entry itself is never handed
			// to the player.
			case Items.ItemType.Torch:
				if (item.plural) {
					SetPluralItemCount (Items.ItemType.Torch, item.Count - 1);
					item = AddIndividualItem (Items.ItemType.Torch);
				}
				player.TakeOutTorch (item);
				break;
			case Items.ItemType.Bonfire: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Bonfire, item.type); break;
			case Items.ItemType.Floor: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Floor, item.type); break;
			case Items.ItemType.Wall: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Wall, item.type); break;
			case Items.ItemType.WallWindow: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.WallWindow, item.type); break;
			case Items.ItemType.WallDoor: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.WallDoor, item.type); break;
			case Items.ItemType.Roof: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Roof, item.type); break;
			case Items.ItemType.Door: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Door, item.type); break;
			case Items.ItemType.PumpkinGarden: Game.Instance.OnStartBuildingButton (Buildings.BuildingType.Pumpkin, item.type); break;
			case Items.ItemType.Grill: Eat (item, grillSatiety); break;
			case Items.ItemType.Pumpkin: Eat (item, pumpkinSatiety); break;
			case Items.ItemType.Meat: Eat (item, meatSatiety); break;
			case Items.ItemType.Map:
				SavedData.mapUsed = true;
				Game.Instance.mapButton.gameObject.SetActive (true);
				Game.Instance.mapButton.gameObject.GetComponent<UITween> ().Enabled = true;
				break;
			}
		}

		/// <summary>
		/// Takes one from the stack, then adds the portion's satiety. For example, a Grill from a
		/// stack of 3 leaves 2 and adds grillSatiety, 0.3 by default.
		/// </summary>
		void Eat (InventoryItem item, float satiety) {
			SetPluralItemCount (item.type, item.Count - 1);
			PlayerController.Instance.Satiety += satiety;
			UISounds.PlaySound ("food");
		}

		public void ShowContainer (Container container, bool show) {
			Game.Instance.inventoryUI.ShowContainer (container, show);
		}

		public void ShowBonfire () {
			Game.Instance.inventoryUI.ShowBonfire ();
		}
	}
}
