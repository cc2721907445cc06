/*
 * Bag-screen checks for crafting, torches and eating. Each test starts a new game and sets stack
 * counts directly on the player's inventory. It then drives the bag through click and wait
 * commands and reads the result from the rendered screen text and the inventory lists.
 */
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;

namespace Tests {
	public class BagTests : GameTest {

		[Fact]
		public void CraftingTakesItsTimeAndIngredientsAndClosingCancels () {
			NewGame ();
			// Two wood and one stone decide which recipes are listed below, and with them the
			// grill recipe stays hidden.
			Bag.SetPluralItemCount (Items.ItemType.Wood, 2);
			Bag.SetPluralItemCount (Items.ItemType.Stone, 1);
			Run ("click Bag");
			foreach (string recipe in new[] { "[Torch x4]", "[Hammer x1]", "[Floor x1]", "[PumpkinGarden x1]", "[Wood] Wood 2", "[Dagger] Dagger" })
				Assert.Contains (recipe, Screen);
			Assert.DoesNotContain ("[Grill x1]", Screen);
			// This recipe is listed, but clicking it here starts no craft and shows no progress
			// bar.
			Run ("click Floor x1");
			Assert.False (Game.Instance.inventoryUI.isCrafting);
			Assert.DoesNotContain ("CraftProgress", Screen);

			// Progress is 0.5 after 3 s, so the hammer takes 6 s, and it advances even though the
			// game clock stands at zero.
			Run ("click Hammer x1", "wait 3");
			Assert.Contains ("CraftProgress: 0.5", Screen);
			Assert.Equal (0, Time.timeScale);
			Run ("wait 3");
			Assert.DoesNotContain ("CraftProgress", Screen);
			Assert.Contains (Bag.inventory, i => i.type == Items.ItemType.Hammer && !i.plural);
			// The hammer cost one wood and the only stone: wood goes from 2 to 1 and stone from 1
			// to 0.
			Assert.Equal (1, Bag.GetPluralItemCount (Items.ItemType.Wood));
			Assert.Equal (0, Bag.GetPluralItemCount (Items.ItemType.Stone));

			// With no stone left, the axe recipe does not start.
			Run ("click Axe x1");
			Assert.False (Game.Instance.inventoryUI.isCrafting);
			// Closing the bag one second into the torch craft cancels it, so no torches appear and
			// the wood is not spent.
			Run ("click Torch x4", "wait 1", "click CloseBag", "wait 2", "click Bag");
			Assert.Equal (0, Bag.GetPluralItemCount (Items.ItemType.Torch));
			Assert.Equal (1, Bag.GetPluralItemCount (Items.ItemType.Wood));
		}

		[Fact]
		public void TorchesAreMadeLitToggledAndBurnDown () {
			NewGame ();
			Bag.SetPluralItemCount (Items.ItemType.Wood, 1);
			// One wood yields a stack of four torches within 2 s.
			Run ("click Bag", "click Torch x4", "wait 2");
			Assert.Equal (4, Bag.GetPluralItemCount (Items.ItemType.Torch));
			// Using a torch moves one off the stack (4 to 3) into a single item whose UI is marked
			// as used.
			Run ("click Torch");
			Assert.Equal (3, Bag.GetPluralItemCount (Items.ItemType.Torch));
			var torch = Assert.Single (Bag.inventory.OfType<TorchInventoryItem> ());
			Assert.True (torch.ui.used);
			Run ("click CloseBag");
			UITween pulse = Game.Instance.torchButton.GetComponent<UITween> ();
			Assert.True (pulse.Enabled);
			Run ("click TorchButton", "wait 1");
			Assert.True (Player.torch.activeSelf);
			Assert.False (pulse.Enabled);
			// The timer only falls while the torch is lit, so one lit second leaves torchTime
			// minus 1. The screen shows that share to two decimals in invariant culture.
			Assert.Equal (torch.torchTime - 1, torch.torchTimer, 1);
			Assert.Contains ("TorchLeft: " + ((torch.torchTime - 1) / torch.torchTime).ToString ("F2", System.Globalization.CultureInfo.InvariantCulture), Screen);
			Run ("click TorchButton");
			Assert.False (Player.torch.activeSelf);
			Run ("click TorchButton");
			// The torch is relit and given half a second, so it burns out during the next wait and
			// leaves the bag.
			torch.torchTimer = 0.5f;
			Run ("wait 1");
			Assert.DoesNotContain (torch, Bag.inventory);
			Assert.Equal (0, Player.torchScript.TimeValue ());
		}

		[Fact]
		public void EatingRaisesSatietyGrilledMost () {
			NewGame ();
			foreach (var food in new[] { Items.ItemType.Grill, Items.ItemType.Pumpkin, Items.ItemType.Meat }) Bag.SetPluralItemCount (food, 2);
			Run ("click Bag");
			// Satiety is reset to 0.1 before each food, so every gain is measured from the same
			// start.
			float[] gains = new[] { "Grill", "Pumpkin", "Meat" }.Select (food => {
				Player.Satiety = 0.1f;
				Run ("click " + food);
				return Player.Satiety - 0.1f;
			}).ToArray ();
			Assert.True (gains[0] > gains[1] && gains[1] > gains[2] && gains[2] > 0);
			// One click eats one item, so the meat stack goes from 2 to 1.
			Assert.Equal (1, Bag.GetPluralItemCount (Items.ItemType.Meat));
		}
	}
}
