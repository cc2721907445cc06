/*
 * Works out which neighbouring chunk groups must be near for a player standing in a given quarter
 * of a group. The quarter index picks the side on each axis, giving an x neighbour, a z neighbour
 * and the diagonal one. Each comes with a 2x2 mask of its quarters that face the player.
 * minGroupIndex and maxGroupIndex bound the resulting 2x2 block of groups.
 */
using UnityEngine;

public class LocationChunksMask {
	public class LocationNearGroupMask {
		public int[] groupIndexes;
		public bool[,] chunks;
	}

	public int[] currentIndex;
	public int[] minGroupIndex;
	public int[] maxGroupIndex;
	public LocationNearGroupMask[] nearGroups;

	public LocationChunksMask(int groupIndexX, int groupIndexZ, int chunkIndexX, int chunkIndexZ) {
		currentIndex = new int[]{groupIndexX, groupIndexZ};

		nearGroups = new LocationNearGroupMask[3];

		nearGroups[0] = new LocationNearGroupMask();
		// Any quarter index above zero counts as the upper side. Example: group (4, 6), quarter
		// (1, 0) gives (5, 6) with column 0 near, (4, 5) with row 1 near, and (5, 5) with only [0,
		// 1] near; min is (4, 5) and max (5, 6).
		nearGroups[0].groupIndexes = new int[]{groupIndexX + (chunkIndexX > 0 ? 1 : -1), groupIndexZ};
		nearGroups[0].chunks = new bool[2, 2];
		nearGroups[0].chunks[0, 0] = nearGroups[0].chunks[0, 1] = chunkIndexX > 0;
		nearGroups[0].chunks[1, 0] = nearGroups[0].chunks[1, 1] = chunkIndexX <= 0;

		nearGroups[1] = new LocationNearGroupMask();
		nearGroups[1].groupIndexes = new int[]{groupIndexX, groupIndexZ + (chunkIndexZ > 0 ? 1 : -1)};
		nearGroups[1].chunks = new bool[2, 2];
		nearGroups[1].chunks[0, 0] = nearGroups[1].chunks[1, 0] = chunkIndexZ > 0;
		nearGroups[1].chunks[0, 1] = nearGroups[1].chunks[1, 1] = chunkIndexZ <= 0;

		nearGroups[2] = new LocationNearGroupMask();
		nearGroups[2].groupIndexes = new int[]{nearGroups[0].groupIndexes[0], nearGroups[1].groupIndexes[1]};
		nearGroups[2].chunks = new bool[2, 2];
		nearGroups[2].chunks[0, 0] = chunkIndexX > 0 && chunkIndexZ > 0;
		nearGroups[2].chunks[0, 1] = chunkIndexX > 0 && chunkIndexZ <= 0;
		nearGroups[2].chunks[1, 0] = chunkIndexX <= 0 && chunkIndexZ > 0;
		nearGroups[2].chunks[1, 1] = chunkIndexX <= 0 && chunkIndexZ <= 0;

		minGroupIndex = new int[]{Mathf.Min(groupIndexX, nearGroups[0].groupIndexes[0]), Mathf.Min(groupIndexZ, nearGroups[1].groupIndexes[1])};
		maxGroupIndex = new int[]{Mathf.Max(groupIndexX, nearGroups[0].groupIndexes[0]), Mathf.Max(groupIndexZ, nearGroups[1].groupIndexes[1])};
	}
}
