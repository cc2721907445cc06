/*
 * Checks rules on single objects: inventory stacks and individual items, the floor-side geometry
 * of the Buildings helpers, and which neighbouring groups and chunks a LocationChunksMask marks as
 * near.
 */
using System.Linq;
using Example;
using Survival;
using UnityEngine;
using Xunit;

namespace Tests {
	public class InventoryRules : GameTest {
		[Fact]
		public void StacksComeAndGoIndividualItemsAndTorches () {
			NewGame ();
			Inventory inventory = PlayerController.Instance.inventory;
			inventory.SetPluralItemCount (Items.ItemType.Wood, 5);
			Assert.Equal (5, inventory.GetPluralItemCount (Items.ItemType.Wood));
			InventoryItem wood = inventory.inventory.Find (i => i.type == Items.ItemType.Wood);
			Assert.True (wood.plural);
			// Setting a stack to zero removes its whole entry, not just its count.
			inventory.SetPluralItemCount (Items.ItemType.Wood, 0);
			Assert.DoesNotContain (wood, inventory.inventory);
			Assert.Equal (0, inventory.GetPluralItemCount (Items.ItemType.Wood));

			// An individual torch starts with a full timer and is not counted in the torch stack.
			var torch = Assert.IsType<TorchInventoryItem> (inventory.AddIndividualItem (Items.ItemType.Torch));
			Assert.False (torch.plural);
			Assert.True (torch.torchTime > 0);
			Assert.Equal (torch.torchTime, torch.torchTimer);
			Assert.Equal (0, inventory.GetPluralItemCount (Items.ItemType.Torch));
			// Its UI appears a frame later. After DropItem, one more frame removes both the item
			// and its UI.
			Host.Frames (1);
			Assert.True (torch.ui != null);
			inventory.DropItem (torch);
			Host.Frames (1);
			Assert.DoesNotContain (torch, inventory.inventory);
			Assert.True (torch.ui == null);
		}
	}

	/// <summary>
	/// Plain geometry on hand-made transforms, with no game started.
	/// </summary>
	public class BuildingRules {
		[Fact]
		public void SideOfLocalPointSnappedPointsAndWallAngles () {
			Transform floor = new GameObject ("floor").transform;
			floor.position = new Vector3 (10, 0, 20);
			floor.rotation = Quaternion.Euler (0, 90, 0);
			// Local +x, +z, -x and -z give sides 0, 1, 2 and 3.
			Assert.Equal (0, Buildings.FloorSideOfLocalPoint (new Vector3 (1, 0, 0.5f)));
			Assert.Equal (1, Buildings.FloorSideOfLocalPoint (new Vector3 (0.5f, 0, 1)));
			Assert.Equal (2, Buildings.FloorSideOfLocalPoint (new Vector3 (-1, 0, 0.5f)));
			Assert.Equal (3, Buildings.FloorSideOfLocalPoint (new Vector3 (0.5f, 0, -1)));
			// The floor turned by 90 degrees: its right is the world's back, its forward the world's right
			AssertNear (new Vector3 (10, 0, 17), Buildings.PointOfFloorSide (0, floor));
			// Side points are 3 m out from the floor, so side 0 is at z 17 and side 1 at x 13.
			// Wall points are 1.3 m out at height 0.2, or height 3 for checking, and garden points
			// are 2 m out.
			AssertNear (new Vector3 (13, 0, 20), Buildings.PointOfFloorSide (1, floor));
			AssertNear (new Vector3 (10, 0.2f, 21.3f), Buildings.WallPointOfFloorSide (2, floor));
			AssertNear (new Vector3 (8.7f, 3, 20), Buildings.CheckingWallPointOfFloorSide (3, floor));
			AssertNear (new Vector3 (8, 0, 20), Buildings.PointOfGardenSide (3, floor));
			Assert.Equal (new float[] { 90, 0, 270, 180 }, new[] { 0, 1, 2, 3 }.Select (s => Buildings.WallRotationAngleOfFloorSide (s, floor)));
			// A wall turned to its side stands at its point with its back to the floor's centre
			Transform wall = new GameObject ("wall").transform;
			// The side-0 wall stands at (10, 0.2, 17). Its roof point is 3.5 m higher and 3 m
			// inward, at the floor centre (10, 3.7, 20).
			wall.position = Buildings.WallPointOfFloorSide (0, floor);
			wall.rotation = floor.rotation;
			wall.Rotate (0, Buildings.WallRotationAngleOfFloorSide (0, floor), 0);
			AssertNear (new Vector3 (10, 3.7f, 20), Buildings.RoofPointOfWall (wall));
		}

		static void AssertNear (Vector3 expected, Vector3 actual) {
			Assert.True (Vector3.Distance (expected, actual) < 1e-3f, expected + " != " + actual);
		}
	}

	public class LocationRules {
		[Theory]
		[InlineData (0, 0, -1, -1)]
		[InlineData (1, 0, 1, -1)]
		[InlineData (0, 1, -1, 1)]
		[InlineData (1, 1, 1, 1)]
		public void NearGroupsAndTheirChunksForEachSubChunk (int subX, int subZ, int dx, int dz) {
			// Sub-chunk 0 on an axis points the near groups to index 1, and sub-chunk 1 points
			// them to index 3. The three near groups are the x-neighbour, the z-neighbour and the
			// diagonal, and the min and max indexes bound them.
			var mask = new LocationChunksMask (2, 2, subX, subZ);
			Assert.Equal (new[] { 2, 2 }, mask.currentIndex);
			Assert.Equal (new[] { 2 + dx, 2 }, mask.nearGroups[0].groupIndexes);
			Assert.Equal (new[] { 2, 2 + dz }, mask.nearGroups[1].groupIndexes);
			Assert.Equal (new[] { 2 + dx, 2 + dz }, mask.nearGroups[2].groupIndexes);
			Assert.Equal (new[] { System.Math.Min (2, 2 + dx), System.Math.Min (2, 2 + dz) }, mask.minGroupIndex);
			Assert.Equal (new[] { System.Math.Max (2, 2 + dx), System.Math.Max (2, 2 + dz) }, mask.maxGroupIndex);
			// Only the chunks of a near group that face the player's chunk are near
			int faceX = dx > 0 ? 0 : 1, faceZ = dz > 0 ? 0 : 1;
			for (int x = 0; x < 2; x++) {
				for (int z = 0; z < 2; z++) {
					Assert.Equal (x == faceX, mask.nearGroups[0].chunks[x, z]);
					Assert.Equal (z == faceZ, mask.nearGroups[1].chunks[x, z]);
					Assert.Equal (x == faceX && z == faceZ, mask.nearGroups[2].chunks[x, z]);
				}
			}
		}
	}
}
