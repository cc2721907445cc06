using System.Linq;
using Survival;
using UnityEngine;
using Xunit;

namespace Tests {
	public class BuildingTests : GameTest {
		static Building B { get { return Building.Instance; } }

		// Chooses the item in the bag with the player at a point and yaw; the preview settles in one step
		static void Choose (string item, float x, float y, float z, float yaw) {
			Run ("click Bag", "click " + item, "goto " + x + " " + y + " " + z, "turn " + yaw, "wait 0.04");
		}
		static void Place () { Run ("press Attack", "release Attack"); }
		static bool Green (string part) {
			Color c = Find (part + " preview").GetComponent<MeshRenderer> ().material.GetColor ("_TintColor");
			// Only pure green with no red counts as an accepted place; every other tint means
			// refused.
			return c.g == 1 && c.r == 0;
		}
		static void Give (params Items.ItemType[] types) {
			// Adds one per entry, so a type listed twice gives two.
			foreach (var t in types) Bag.SetPluralItemCount (t, Bag.GetPluralItemCount (t) + 1);
		}

		// Floor, wall, door-way, door and roof of one room, then a bonfire and a garden
		void BuildRoom () {
			NewGame ();
			Give (Items.ItemType.Floor, Items.ItemType.Floor, Items.ItemType.Wall, Items.ItemType.WallDoor, Items.ItemType.Door, Items.ItemType.Roof);
			Choose ("Floor", 50, 35, 50, 0);
			Assert.True (PlayerController.Instance.isBuilding);
			Assert.Contains ("[CancelBuilding]", Screen);
			Assert.True (Green ("Floor"));
			Place ();
			// Positions are compared as strings, so float noise below the printed precision
			// doesn't matter. From z 50 at yaw 0, the floor lands 3.4 ahead, at z 53.4.
			Assert.Equal (new Vector3 (50, 34.1f, 53.4f).ToString (), Assert.Single (B.floors).position.ToString ());
			Assert.Equal (1, Bag.GetPluralItemCount (Items.ItemType.Floor));
			// From the first floor's centre facing +x, the second floor lands 3 m east, at x 53.
			Run ("goto 50 35 53.4", "turn 90", "wait 0.04");
			Place ();
			Assert.Equal (new Vector3 (53, 34.1f, 53.4f).ToString (), B.floors[1].position.ToString ());
			// Building mode ends when the last floor is used up.
			Assert.False (PlayerController.Instance.isBuilding);

			Choose ("Wall", 50, 35, 50, 0);
			Place ();
			// The wall snaps to the floor's near edge: 53.4 - 1.3 = 52.1.
			Assert.Equal (new Vector3 (50, 34.3f, 52.1f).ToString (), Assert.Single (B.walls).position.ToString ());
			Choose ("WallDoor", 50, 35, 52.4f, 0);
			Place ();
			// The door-way snaps to the far edge: 53.4 + 1.3 = 54.7.
			Assert.Equal (new Vector3 (50, 34.3f, 54.7f).ToString (), Assert.Single (B.wallDoors).position.ToString ());
			Choose ("Door", 50, 35, 52.4f, 0);
			Place ();
			// The door takes the door-way's exact position.
			Assert.Equal (B.wallDoors[0].position.ToString (), Assert.Single (B.doors).position.ToString ());
			Choose ("Roof", 50, 35, 54, 180);
			Place ();
			Assert.Equal (new Vector3 (50, 37.8f, 53.4f).ToString (), Assert.Single (B.roofs).position.ToString ());
			// Every part given was used, so no plural items remain.
			Assert.Equal (0, Bag.inventory.Count (i => i.plural));
		}

		[Fact]
		public void BuildingEachPart () {
			BuildRoom ();
			Give (Items.ItemType.Bonfire, Items.ItemType.PumpkinGarden, Items.ItemType.PumpkinGarden);
			Choose ("Bonfire", 40, 35, 40, 0);
			Place ();
			Bonfire bonfire = Assert.Single (B.bonfires).GetComponent<Bonfire> ();
			// A new bonfire starts with its full lifetime.
			Assert.Equal (bonfire.lifeTime, bonfire.timer, 1);
			Choose ("PumpkinGarden", 40, 35, 46, 0);
			Place ();
			Assert.Equal (Garden.PlantType.Pumpkin, Assert.Single (B.gardens).Type);
			// The second garden is still in hand, so building goes on and the preview settles
			// again.
			Run ("wait 0.04");
			Assert.True (Green ("Garden"));
			Place ();
			Assert.Equal (new Vector3 (40, 34, 47.4f).ToString (), B.gardens[1].transform.position.ToString ());
		}

		[Fact]
		public void RefusedPlacesShowRedAndCancelEndsBuilding () {
			BuildRoom ();
			Give (Items.ItemType.Wall, Items.ItemType.Door, Items.ItemType.Bonfire, Items.ItemType.PumpkinGarden, Items.ItemType.Floor, Items.ItemType.Roof);
			// A wall where one stands
			Choose ("Wall", 50, 35, 50, 0);
			Assert.False (Green ("Wall"));
			// A refused place spends nothing and adds nothing.
			Place ();
			Assert.Single (B.walls);
			Run ("click CancelBuilding");
			Assert.False (PlayerController.Instance.isBuilding);
			Assert.Null (Find ("Wall preview"));
			// A second door in the door-way, a door on bare ground
			Choose ("Door", 50, 35, 52.4f, 0);
			Assert.False (Green ("Door"));
			Run ("goto 30 35 30", "wait 0.04");
			Assert.False (Green ("Door"));
			// A bonfire and a garden against a wall; a floor where one stands; a roof on no wall
			Run ("click CancelBuilding");
			foreach (string item in new[] { "Bonfire", "PumpkinGarden", "Roof" }) {
				Choose (item, 50, 35, 50, 0);
				Assert.False (Green (item == "PumpkinGarden" ? "Garden" : item), item);
				Run ("click CancelBuilding");
			}
			// This is the second floor's spot, so the floor is refused and the count stays at 2.
			Choose ("Floor", 50, 35, 53.4f, 90);
			Assert.False (Green ("Floor"));
			Place ();
			Assert.Equal (2, B.floors.Count);
		}

		[Fact]
		public void DestroyingBuildings () {
			BuildRoom ();
			// Facing the wall from 1.6 m away: 50.5 against 52.1.
			Run ("goto 50 35 50.5", "turn 0", "wait 0.04");
			Assert.Contains ("WALL", Screen);
			Run ("click Destroy");
			Assert.Empty (B.walls);
			// A window in its place goes by itself; a second one goes with the floor
			Give (Items.ItemType.WallWindow);
			Choose ("WallWindow", 50, 35, 50, 0);
			Place ();
			Run ("goto 50 35 50.5", "wait 0.04");
			Assert.Contains ("WINDOW", Screen);
			Run ("click Destroy");
			Assert.Empty (B.wallWindows);
			Give (Items.ItemType.WallWindow);
			Choose ("WallWindow", 50, 35, 50, 0);
			Place ();
			Assert.Single (B.wallWindows);
			// A floor stacked above goes with it too
			B.floors.Add (((GameObject)Object.Instantiate (Resources.Load<GameObject> ("Buildings/Floor"), new Vector3 (50, 38, 53.4f), Quaternion.identity)).transform);
			// Crouched beside the floor: the floor goes with the window, the door-way, its door and the roof on it
			Run ("goto 48.6 34.4 53.4", "turn 90", "wait 0.04");
			Assert.Contains ("FLOOR", Screen);
			Run ("click Destroy");
			// Three floors counting the stacked one; destroying one also takes the floor above it.
			Assert.Single (B.floors);
			Assert.Empty (B.wallDoors);
			Assert.Empty (B.doors);
			Assert.Empty (B.roofs);
			Assert.Empty (B.wallWindows);
			Assert.Null (Find ("Door(Clone)"));
			Assert.Null (Find ("WallWindow(Clone)"));
		}

		[Fact]
		public void BonfireBurnsDownAndOpensCooking () {
			NewGame ();
			Give (Items.ItemType.Bonfire);
			Bag.SetPluralItemCount (Items.ItemType.Meat, 6);
			Choose ("Bonfire", 40, 35, 40, 0);
			Place ();
			Bonfire bonfire = B.bonfires[0].GetComponent<Bonfire> ();
			Run ("goto 40 34.4 41", "wait 0.04");
			Assert.Contains ("BONFIRE", Screen);
			Run ("click Action");
			Assert.Equal (Game.GameState.Bag, Game.Instance.state);
			Assert.Contains ("[Grill x5]", Screen);
			Assert.DoesNotContain ("[Torch x4]", Screen);
			Run ("click Grill x5", "wait 3", "click Grill x1", "wait 1");
			Assert.Equal (6, Bag.GetPluralItemCount (Items.ItemType.Grill));
			Assert.Equal (0, Bag.GetPluralItemCount (Items.ItemType.Meat));
			Run ("click CloseBag");
			// At 5% of its lifetime left, the light falls below half its maximum.
			bonfire.timer = bonfire.lifeTime * 0.05f;
			Run ("wait 1");
			Assert.InRange (bonfire.fireLight.intensity, 0.01f, bonfire.maxLightIntensity * 0.5f);
			Run ("wait 15");
			Assert.False (bonfire.fireLight.enabled);
			Assert.False (bonfire.flame.gameObject.activeSelf);
			// Walking away removes the burnt-out bonfire. Unity's == reports a destroyed object as
			// null, which Assert.Null would not.
			Run ("goto 80 35 80", "wait 0.1");
			Assert.Empty (B.bonfires);
			Assert.True (bonfire == null);
		}

		[Fact]
		public void GardenGrowsAPumpkinAndIsHarvested () {
			NewGame ();
			Give (Items.ItemType.PumpkinGarden);
			Choose ("PumpkinGarden", 40, 35, 46, 0);
			Place ();
			Garden garden = B.gardens[0];
			// Half way through, the plant is at 0.4 to 0.5 scale; after 60.1 s it is ripe.
			Run ("goto 40 34.4 48", "wait 30");
			Assert.False (garden.IsEnd);
			Assert.InRange (garden.plant.localScale.x, 0.4f, 0.5f);
			Run ("wait 30.1");
			Assert.True (garden.IsEnd);
			Run ("click Action");
			Assert.Equal (1, Bag.GetPluralItemCount (Items.ItemType.Pumpkin));
			// Harvesting restarts growth from zero.
			Assert.Equal (0, garden.timer, 1);
			Assert.False (garden.IsEnd);
		}

		[Fact]
		public void DoorOpensAwayFromThePlayerAndCloses () {
			BuildRoom ();
			Door door = B.doors[0].GetComponent<Door> ();
			// The leaf the player looks at is the joint
			Assert.Equal ("Door", door.joint.tag);
			Assert.Same (door.transform, door.joint.parent);
			Run ("goto 50 35 53.2", "turn 0", "wait 0.04", "click Action", "wait 1");
			Assert.Equal (Door.DoorState.Opened, door.state);
			// Swung away from the player, who stands on the -z side, out of the door-way
			Assert.True (door.joint.TransformPoint (1.5f, 0, 0).z > door.joint.position.z + 1);
			Assert.DoesNotContain ("DOOR", Screen);
			// Closed from beside the opened leaf, it stands in the door-way again
			Run ("goto 51 35 55.45", "turn 270", "wait 0.04", "click Action", "wait 1");
			Assert.Equal (Door.DoorState.Closed, door.state);
			Run ("goto 50 35 53.2", "turn 0", "wait 0.04");
			Assert.Contains ("DOOR", Screen);
		}
	}
}
