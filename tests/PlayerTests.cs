/*
 * Covers the player side of play: a full save-and-load round trip, survival stats, weapons and
 * gathering, crystals, rewarded ads, chunk streaming and the day clock. Most tests start a new
 * game, place the player with goto and turn, and advance time with wait. They then check player
 * fields, inventory counts, the Building and Level singletons, and which named objects exist.
 */
using System.Linq;
using Example;
using Survival;
using UnityEngine;
using Xunit;

namespace Tests {
	public class PlayerTests : GameTest {

		[Fact]
		public void SaveToASlotAndLoadItBack () {
			NewGame ();
			// Sets up every kind of saved state: a wood stack, a part-burnt torch, one of each
			// building part, a bonfire, a garden and a removed tree.
			Bag.SetPluralItemCount (Items.ItemType.Wood, 7);
			var torch = (TorchInventoryItem)Bag.AddIndividualItem (Items.ItemType.Torch);
			torch.torchTimer = 33;
			Building building = Building.Instance;
			string[] parts = { "Floor", "Wall", "WallWindow", "WallDoor", "Roof", "Door" };
			var lists = new[] { building.floors, building.walls, building.wallWindows, building.wallDoors, building.roofs, building.doors };
			for (int i = 0; i < parts.Length; ++i) {
				// Parts are placed 3 m apart along z and all turned 90 degrees, so each can be
				// matched by its position after loading.
				var go = (GameObject)Object.Instantiate (Resources.Load<GameObject> ("Buildings/" + parts[i]), new Vector3 (30, 34.1f, 30 + 3 * i), Quaternion.Euler (0, 90, 0));
				lists[i].Add (go.transform);
			}
			var bonfire = (GameObject)Object.Instantiate (Resources.Load<GameObject> ("Buildings/Bonfire"), new Vector3 (40, 34, 30), Quaternion.identity);
			building.bonfires.Add (bonfire.transform);
			var garden = ((GameObject)Object.Instantiate (Resources.Load<GameObject> ("Buildings/Garden"), new Vector3 (45, 34, 30), Quaternion.identity)).AddComponent<Garden> ();
			garden.Type = Garden.PlantType.Pumpkin;
			building.gardens.Add (garden);
			// A short wait lets the location spawn Tree_72 before it is removed.
			Run ("wait 0.1");
			LocationController.Instance.RemoveTree (Find ("Tree_72"));
			// Pausing stops time, so the stats and timers set next are saved unchanged.
			Run ("goto 42 35 44", "turn 123", "key Escape");
			Player.Health = 40;
			Player.Satiety = 0.6f;
			Player.Oxygen = 12;
			Level.Instance.dayTimer = 150;
			bonfire.GetComponent<Bonfire> ().timer = 100;
			garden.timer = 20;
			Run ("click Saves", "click Save2");
			// Saving fills in slot 2's date label, which the Continue list then shows.
			string date = Game.Instance.saveDates[2].text;
			Assert.NotEqual ("--------------", date);

			Run ("click Menu", "click Continue");
			Assert.Contains ("[Slot2] " + date, Screen);
			Run ("click Slot2", "wait 0.2");
			Assert.Equal ("Game", Engine.sceneName);
			Assert.Equal (new Vector3 (42, 35, 44).ToString (), Player.transform.position.ToString ());
			Assert.Equal (123, Player.transform.eulerAngles.y, 2);
			Assert.Equal (40, Player.Health, 2);
			Assert.Equal (0.6f, Player.Satiety, 3);
			Assert.Equal (12, Player.Oxygen, 3);
			Assert.Equal (150, Level.Instance.dayTimer, 1);
			Assert.Equal (7, Bag.GetPluralItemCount (Items.ItemType.Wood));
			var loadedTorch = Assert.Single (Bag.inventory.OfType<TorchInventoryItem> ());
			Assert.Equal (33, loadedTorch.torchTimer, 2);
			Assert.Contains (Bag.inventory, i => i.type == Items.ItemType.Dagger);
			// The reload created new singletons, so the lists are read again.
			building = Building.Instance;
			lists = new[] { building.floors, building.walls, building.wallWindows, building.wallDoors, building.roofs, building.doors };
			for (int i = 0; i < parts.Length; ++i) {
				Transform t = Assert.Single (lists[i]);
				Assert.Equal (new Vector3 (30, 34.1f, 30 + 3 * i).ToString (), t.position.ToString ());
				Assert.Equal (90, t.eulerAngles.y, 2);
			}
			Assert.Equal (100, Assert.Single (building.bonfires).GetComponent<Bonfire> ().timer, 1);
			Garden loadedGarden = Assert.Single (building.gardens);
			Assert.Equal (20, loadedGarden.timer, 1);
			Assert.Equal (Garden.PlantType.Pumpkin, loadedGarden.Type);
			// The removed flag survives the load. After Start, that tree stays gone while its
			// neighbour spawns.
			Assert.True (LocationController.Instance.trees.Single (t => t.id == 72).removed);
			Run ("click Start", "wait 0.1");
			Assert.Null (Find ("Tree_72"));
			Assert.NotNull (Find ("Tree_73"));
			// The refresh the load asked for is done: a step over the chunk's edge, within its 10 m margin, keeps the trees
			Run ("goto 55 35 44", "wait 0.1");
			Assert.NotNull (Find ("Tree_36"));
		}

		[Fact]
		public void SurvivalStatsHungerAirRegenerationAndDeath () {
			// Satiety falls within 2 s, and a fed player at half health regenerates.
			NewGame ();
			Run ("wait 2.1");
			Assert.True (Player.Satiety < 1);
			Player.Health = 50;
			Run ("wait 2.1");
			Assert.True (Player.Health > 50);
			// At zero satiety, health drops and the red overlay appears.
			Player.Satiety = 0;
			Run ("wait 1.1");
			Assert.True (Player.Health < 50);
			Assert.True (Game.Instance.redRect.color.a > 0);

			Player.Satiety = 1;
			// A height of 30 is under water, so oxygen falls from 20 and its bar reads 0.9.
			Run ("goto 50 30 50", "wait 1");
			Assert.True (Level.Instance.UnderWater);
			Assert.True (Player.Oxygen < 20);
			Assert.Contains ("OxygenBar: 0.9", Screen);
			// With no air, one second costs at least 10 health.
			Player.Oxygen = 0;
			float health = Player.Health;
			Run ("wait 1.1");
			Assert.True (Player.Health <= health - 10);

			// At zero health the state stays Action past 2.6 s and becomes Lose by 3.6 s.
			Player.Health = 0;
			Run ("wait 0.1");
			Assert.Equal (Game.GameState.Action, Game.Instance.state);
			Run ("wait 2.5");
			Assert.Equal (Game.GameState.Action, Game.Instance.state);
			Run ("wait 1");
			Assert.Equal (Game.GameState.Lose, Game.Instance.state);
			Assert.Contains ("You died", Screen);
		}

		[Fact]
		public void WeaponsFromTheBagAndTheAttackButton () {
			NewGame ();
			Bag.AddIndividualItem (Items.ItemType.Axe);
			Bag.SetPluralItemCount (Items.ItemType.Torch, 1);
			// The torch is lit first so the test can check that choosing the axe puts it out.
			Run ("click Bag", "click Torch", "click CloseBag", "click TorchButton");
			Assert.True (Player.torch.activeSelf);
			Run ("click Bag", "click Axe", "click CloseBag");
			Assert.True (Player.axe.model.activeSelf);
			Assert.False (Player.torch.activeSelf);
			Assert.Contains ("[Weapon]", Screen);
			// The Weapon button hides the axe and then shows it again.
			Run ("click Weapon");
			Assert.False (Player.axe.model.activeSelf);
			Run ("click Weapon");
			Assert.True (Player.axe.model.activeSelf);
			// One hit a swing, the next swing after the axe's delay of 0.8 s
			Run ("goto 56 35 54.5", "press Attack", "wait 0.5");
			Assert.Equal ("AxeAttack", Player.anim.state);
			// One hit fills 0.28 to 0.42 of the tree bar. At 0.9 s no second hit has landed, and
			// by 1.2 s one has.
			float oneHit = Game.Instance.treeBarProgress.fillAmount;
			Assert.InRange (oneHit, 0.28f, 0.42f);
			Run ("wait 0.4");
			Assert.Equal (oneHit, Game.Instance.treeBarProgress.fillAmount);
			Run ("wait 0.3", "release Attack");
			Assert.InRange (Game.Instance.treeBarProgress.fillAmount, oneHit + 0.28f, oneHit + 0.42f);
		}

		[Fact]
		public void FellingATreeAndBreakingAStone () {
			NewGame ();
			// With the dagger, the tree in front falls within 7 s of holding Attack and gives
			// three wood and three leaves.
			Run ("click Bag", "click Dagger", "click CloseBag", "goto 56 35 54.5", "wait 0.1");
			Assert.Contains ("Tree", Screen);
			Assert.Contains ("TreeProgress: 0.00", Screen);
			Run ("press Attack", "wait 2");
			Assert.DoesNotContain ("TreeProgress: 0.00", Screen);
			Run ("wait 5", "release Attack");
			Assert.Equal (3, Bag.GetPluralItemCount (Items.ItemType.Wood));
			Assert.Equal (3, Bag.GetPluralItemCount (Items.ItemType.Leaf));
			Assert.Null (Find ("Tree_72"));
			// Walking away and back respawns the area's trees, but not the felled one.
			Run ("goto 10 35 10", "wait 0.1", "goto 56 35 50", "wait 0.1");
			Assert.NotNull (Find ("Tree_70"));
			Assert.Null (Find ("Tree_72"));

			// The stone here gives three stones within 10 s.
			Run ("goto 46.5 35 49.5", "turn 0", "wait 0.1");
			Assert.Contains ("StoneProgress", Screen);
			Run ("press Attack", "wait 10", "release Attack");
			Assert.Equal (3, Bag.GetPluralItemCount (Items.ItemType.Stone));
		}

		[Fact]
		public void CrystalsArePickedUp () {
			NewGame ();
			Assert.Contains ("0/3", Screen);
			// Walking onto the crystal collects it, and the counter goes from 0/3 to 1/3.
			Run ("goto 20 35 45", "wait 0.1");
			Assert.Contains ("1/3", Screen);
			Assert.Null (Find ("Crystal0"));
		}

		[Fact]
		public void RewardedAds () {
			NewGame ();
			Player.Health = 10;
			Player.Satiety = 0.1f;
			// Each button logs one rewarded video. Health and satiety fill up, and the pack adds 1
			// to 4 each of stone, wood and meat.
			Run ("click HealthAd", "click SatietyAd", "click BonusPack");
			Assert.Equal (Player.maxHealth, Player.Health);
			Assert.Equal (1, Player.Satiety);
			foreach (var type in new[] { Items.ItemType.Stone, Items.ItemType.Wood, Items.ItemType.Meat })
				Assert.InRange (Bag.GetPluralItemCount (type), 1, 4);
			Assert.Equal (3, Output.Split ("[ad] rewardedVideo").Length - 1);
			Assert.Equal (Game.GameState.Game, Game.Instance.state);
		}

		[Fact]
		public void LocationStreamsChunksAroundThePlayer () {
			NewGame ();
			Run ("wait 0.1");
			// The player at (50, 50): group (2, 2), its first chunk; trees of the current and near groups' facing chunks only
			Assert.NotNull (Find ("Tree_72"));
			Assert.NotNull (Find ("Tree_54"));
			Assert.Null (Find ("Tree_0"));
			Assert.NotNull (Find ("Stone_" + 27));
			Assert.Contains (Engine.Objects, g => g.name.StartsWith ("Bush_"));
			// Group (0, 0) is far: one combined mesh of its trees, two vertices each
			Transform farGroup = Find ("__Location_00_00").transform;
			MeshFilter far = farGroup.GetComponentInChildren<MeshFilter> ();
			Mesh combined = far.sharedMesh;
			// The far group holds eight trees at two vertices each.
			Assert.Equal (2 * 8, combined.vertices.Length);
			// Moving into group (0, 0) spawns its trees, unloads those near (50, 50) and destroys
			// the combined mesh.
			Run ("goto 10 35 10", "wait 0.1");
			Assert.NotNull (Find ("Tree_0"));
			Assert.Null (Find ("Tree_72"));
			Assert.Null (farGroup.GetComponentInChildren<MeshFilter> ());
			Assert.True (combined == null);
		}

		[Fact]
		public void DayTimerRunsInPlay () {
			NewGame ();
			float day = Level.Instance.dayTimer;
			Run ("wait 1");
			// The day timer gains one per second and wraps at dayLength, so dayLength - 0.5 plus 1
			// gives 0.5.
			Assert.Equal (day + 1, Level.Instance.dayTimer, 1);
			Level.Instance.dayTimer = Level.Instance.dayLength - 0.5f;
			Run ("wait 1");
			Assert.Equal (0.5f, Level.Instance.dayTimer, 1);
		}
	}
}
