/*
 * Runs the bag screen. Start builds one button per recipe in Craft.Instance's list, putting
 * bonfire recipes on the bonfire panel and all others on the craft panel. Update hides the craft,
 * container and bonfire panels whenever the game is not in the Bag state; inside the bag it shows
 * the craft panel if none of the three is showing. Crafting is a timed step: StartCrafting checks
 * the ingredients and starts the bar, Update fills it on unscaled time, and on completion checks
 * the ingredients again before Make moves the counts in the player's Inventory. A container's
 * contents appear as buttons, and each button moves a whole stack into the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Survival {
	/// <summary>
	/// Bag screen: item buttons, crafting list, container and bonfire panels
	/// </summary>
	public class InventoryUI : MonoBehaviour {
		/// <summary>
		/// True while a recipe is being made
		/// </summary>
		public bool isCrafting;
		public GameObject craftBar;
		public Image craftBarProgress;

		/// <summary>
		/// Parent of the items' buttons
		/// </summary>
		public Transform itemsParent;

		/// <summary>
		/// The recipe in progress and the seconds spent on it. Update only reads them while
		/// isCrafting is true.
		/// </summary>
		CraftingItem craftingItem;
		float craftTimer;

		/// <summary>
		/// The container whose contents are listed. Update clears it whenever the bag is not open.
		/// </summary>
		Container container;
		List<GameObject> containerButtons = new List<GameObject> ();

		void Start () {
			foreach (CraftingItem item in Craft.Instance.craftingItemList) {
				GameObject panel = item.list == CraftingItem.CraftingItemTypeList.Bonfire ? Game.Instance.bonfireUI : Game.Instance.craftUI;
				// Builds the button name and its label. For example, a recipe making one torch
				// from two wood and one leaf shows "Torch x1 (Wood 2, Leaf 1)".
				string name = item.type.ToString () + " x" + item.itemCount.ToString ();
				string ingredients = string.Empty;
				foreach (var ingredient in item.itemIngredients) {
					ingredients += (ingredients == string.Empty ? string.Empty : ", ") + ingredient.Key.ToString () + " " + ingredient.Value.ToString ();
				}
				GameObject button = CreateButton (panel.transform, name, name + " (" + ingredients + ")");
				button.GetComponent<Image> ().sprite = Items.SpriteOfItem (item.type);
				// Copied into a local so each listener keeps its own recipe.
				CraftingItem recipe = item;
				button.GetComponent<Button> ().onClick.AddListener (() => StartCrafting (recipe));
			}
		}

		void Update () {
			GameObject[] panels = {Game.Instance.craftUI, Game.Instance.containerUI, Game.Instance.bonfireUI};
			if (Game.Instance.state != Game.GameState.Bag) {
				foreach (GameObject panel in panels) {
					if (panel.activeSelf) {
						panel.SetActive (false);
					}
				}
				container = null;
			} else if (!panels[0].activeSelf && !panels[1].activeSelf && !panels[2].activeSelf) {
				panels[0].SetActive (true);
			}

			if (isCrafting) {
				// The bag pauses the game: crafting goes by unscaled time
				craftTimer += Time.unscaledDeltaTime;
				craftBarProgress.fillAmount = Mathf.Clamp01 (craftTimer / craftingItem.makingTime);
				// The ingredients are checked again at the end because the stacks may change while
				// the bar fills. If they fall short, the time is spent and nothing is made. With a
				// makingTime of 2 s, the bar reads 0.5 after 1 s.
				if (craftTimer >= craftingItem.makingTime) {
					isCrafting = false;
					craftBar.SetActive (false);
					if (HasIngredients (craftingItem)) {
						Make (craftingItem);
					}
				}
			}
		}

		/// <summary>
		/// Button with a label, named so that it can be found by name
		/// </summary>
		public GameObject CreateButton (Transform parent, string name, string text) {
			// The name is what lookups by name find, for example Host's click command. The text
			// goes on a child named Text at index 0, which AddItem reads as the label.
			GameObject button = new GameObject (name, typeof (RectTransform), typeof (Image), typeof (Button));
			button.transform.parent = parent;
			GameObject label = new GameObject ("Text", typeof (RectTransform), typeof (Text));
			label.transform.parent = button.transform;
			label.GetComponent<Text> ().text = text;
			return button;
		}

		bool HasIngredients (CraftingItem item) {
			Inventory inventory = PlayerController.Instance.inventory;
			foreach (var ingredient in item.itemIngredients) {
				// A missing stack counts as 0, so any ingredient that is not held fails the check.
				if (inventory.GetPluralItemCount (ingredient.Key) < ingredient.Value) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Starts making the recipe when every ingredient is at hand
		/// </summary>
		public void StartCrafting (CraftingItem item) {
			// Only one recipe runs at a time; a click during crafting is ignored, not queued.
			if (isCrafting || !HasIngredients (item)) {
				return;
			}
			craftingItem = item;
			craftTimer = 0;
			isCrafting = true;
			craftBarProgress.fillAmount = 0;
			craftBar.SetActive (true);
			UISounds.PlayClick ();
		}

		void Make (CraftingItem item) {
			Inventory inventory = PlayerController.Instance.inventory;
			foreach (var ingredient in item.itemIngredients) {
				// Each ingredient drops by its amount, and a stack that reaches 0 is removed by
				// SetPluralItemCount.
				inventory.SetPluralItemCount (ingredient.Key, inventory.GetPluralItemCount (ingredient.Key) - ingredient.Value);
			}
			// A plural result adds to one stack. Any other result becomes itemCount separate
			// entries; for example, two torches give two TorchInventoryItems, each with a full
			// timer.
			if (item.plural) {
				inventory.SetPluralItemCount (item.type, inventory.GetPluralItemCount (item.type) + item.itemCount);
			} else {
				for (int i = 0; i < item.itemCount; ++i) {
					inventory.AddIndividualItem (item.type);
				}
			}
			UISounds.PlaySound ("bag");
		}

		void OpenPanel (GameObject panel) {
			// The bag is opened first, and the panels only switch if the game actually ended up in
			// the Bag state.
			Game.Instance.OnOpenBagButton ();
			if (Game.Instance.state == Game.GameState.Bag) {
				Game.Instance.craftUI.SetActive (panel == Game.Instance.craftUI);
				Game.Instance.containerUI.SetActive (panel == Game.Instance.containerUI);
				Game.Instance.bonfireUI.SetActive (panel == Game.Instance.bonfireUI);
			}
		}

		public void ShowBonfire () {
			OpenPanel (Game.Instance.bonfireUI);
		}

		/// <summary>
		/// Opens the bag with the container's contents, or closes the container panel
		/// </summary>
		public void ShowContainer (Container _container, bool show) {
			// Only the container panel is hidden here. If the bag stays open, Update then shows
			// the craft panel because no panel is left active.
			if (!show) {
				Game.Instance.containerUI.SetActive (false);
				return;
			}
			OpenPanel (Game.Instance.containerUI);
			container = _container;
			RefreshContainer ();
		}

		void RefreshContainer () {
			// The old buttons are destroyed on every refresh, so the buttons always mirror the
			// dictionary's current pairs.
			foreach (GameObject button in containerButtons) {
				Destroy (button);
			}
			containerButtons.Clear ();
			if (container == null || container.dictionary == null) {
				return;
			}
			foreach (var pair in container.dictionary) {
				Items.ItemType type = pair.Key;
				GameObject button = CreateButton (Game.Instance.containerUI.transform, "Take " + type.ToString (), type.ToString () + " " + pair.Value.ToString ());
				button.GetComponent<Image> ().sprite = Items.SpriteOfItem (type);
				button.GetComponent<Button> ().onClick.AddListener (() => TakeFromContainer (type));
				containerButtons.Add (button);
			}
		}

		void TakeFromContainer (Items.ItemType type) {
			Inventory inventory = PlayerController.Instance.inventory;
			// The whole stack moves at once: 3 held plus 5 in the container gives 8, and the type
			// then leaves the dictionary.
			inventory.SetPluralItemCount (type, inventory.GetPluralItemCount (type) + container.dictionary[type]);
			container.dictionary.Remove (type);
			UISounds.PlaySound ("bag");
			RefreshContainer ();
		}
	}
}
