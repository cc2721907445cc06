/*
 * Static helpers for snapping building pieces to each other. Each SideOfLocalPoint method sorts a
 * point in a piece's local space into side 0 (+x), 1 (+z), 2 (-x) or 3 (-z). The Point methods
 * turn that side index into a world position at a fixed local offset from the piece. The Check
 * methods probe that position with Physics.OverlapSphere to see whether a neighbouring slot is
 * taken. Side values outside 0 to 3 give Vector3.zero, or a yaw of 0.
 */
using UnityEngine;

namespace Survival {
	public class Buildings : MonoBehaviour {
		public enum BuildingType {
			Bonfire = 0,
			Floor = 1,
			Wall = 2,
			WallWindow = 3,
			WallDoor = 4,
			Roof = 5,
			Door = 6,
			Pumpkin = 7
		}

		/// <summary>
		/// Picks the dominant horizontal axis and then its sign. For example, (2, 0, -1) has |x| 2
		/// &gt; |z| 1 and x &gt; 0, so it is side 0. Ties go to the z branch, so (1, 0, 1) is side
		/// 1 and the origin is side 3.
		/// </summary>
		public static int FloorSideOfLocalPoint(Vector3 point) {
			int side = 0;
			if (Mathf.Abs(point.x) > Mathf.Abs(point.z)) {
				side = point.x > 0 ? 0 : 2;
			}
			else {
				side = point.z > 0 ? 1 : 3;
			}
			return side;
		}
		
		/// <summary>
		/// Floor neighbours sit 3 local units out along the side's axis, in the transform's
		/// rotation and scale.
		/// </summary>
		public static Vector3 PointOfFloorSide(int side, Transform tform) {
			if (side == 0) { // right
				return tform.TransformPoint(3, 0, 0);
			}
			if (side == 1) { // forward
				return tform.TransformPoint(0, 0, 3);
			}
			if (side == 2) { // left
				return tform.TransformPoint(-3, 0, 0);
			}
			if (side == 3) { // back
				return tform.TransformPoint(0, 0, -3);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Returns true when at least one collider on the mask lies within radius 3 of the
		/// neighbour slot and also inside a box around it: under 1.5 from it in local x and z, and
		/// between -0.5 and 0.2 in local y.
		/// </summary>
		public static bool CheckOtherFloorOrBuildingsForFloor(int other, Transform tform, LayerMask mask) {
			Vector3 otherPoint = PointOfFloorSide(other, tform);
			Collider[] colliders = Physics.OverlapSphere(PointOfFloorSide(other, tform), 3, mask);
			int num = 0;
			foreach(Collider col in colliders) {
				// Both points are taken into tform's local space, so the box turns with the piece
				// instead of staying aligned to the world axes.
				Vector3 relative = tform.InverseTransformPoint(col.transform.position) - tform.InverseTransformPoint(otherPoint);
				if (Mathf.Abs(relative.x) < 1.5f && Mathf.Abs(relative.z) < 1.5f && relative.y > -0.5f && relative.y < 0.2f) {
					num++;
				}
			}
			return num > 0;
		}

/*===========WALL==========*/
		public static Vector3 WallPointOfFloorSide(int side, Transform tform) {
			// Walls stand at the floor's edge, 1.3 out and 0.2 up, rather than at the neighbour's
			// centre.
			if (side == 0) { // right
				return tform.TransformPoint(1.3f, 0.2f, 0);
			}
			if (side == 1) { // forward
				return tform.TransformPoint(0, 0.2f, 1.3f);
			}
			if (side == 2) { // left
				return tform.TransformPoint(-1.3f, 0.2f, 0);
			}
			if (side == 3) { // back
				return tform.TransformPoint(0, 0.2f, -1.3f);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// A yaw of 90 turns local +z to world +x, so each angle points the wall's forward axis out
		/// through its side. tform is not read.
		/// </summary>
		public static float WallRotationAngleOfFloorSide(int side, Transform tform) {
			if (side == 0) { // right
				return 90;
			}
			if (side == 1) { // forward
				return 0;
			}
			if (side == 2) { // left
				return 270;
			}
			if (side == 3) { // back
				return 180;
			}
			return 0;
		}

		/// <summary>
		/// Same horizontal offset as WallPointOfFloorSide, but 3 units up instead of 0.2.
		/// </summary>
		public static Vector3 CheckingWallPointOfFloorSide(int side, Transform tform) {
			if (side == 0) { // right
				return tform.TransformPoint(1.3f, 3, 0);
			}
			if (side == 1) { // forward
				return tform.TransformPoint(0, 3, 1.3f);
			}
			if (side == 2) { // left
				return tform.TransformPoint(-1.3f, 3, 0);
			}
			if (side == 3) { // back
				return tform.TransformPoint(0, 3, -1.3f);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Take a wall placed with WallPointOfFloorSide and WallRotationAngleOfFloorSide on an
		/// unrotated, unscaled floor at side 0. It sits at (1.3, 0.2, 0) with a yaw of 90, so its
		/// local -z points to world -x. The result is then (0, 3.7, 0), the same point
		/// RoofPointForFloor gives.
		/// </summary>
		public static Vector3 RoofPointOfWall(Transform wall) {
			return wall.TransformPoint(0, 3.5f, -1.3f);
		}

/*=========ROOF========*/
		public static int RoofSideOfLocalPoint(Vector3 point) {
			// Same dominant-axis sorting as FloorSideOfLocalPoint.
			int side = 0;
			if (Mathf.Abs(point.x) > Mathf.Abs(point.z)) {
				side = point.x > 0 ? 0 : 2;
			}
			else {
				side = point.z > 0 ? 1 : 3;
			}
			return side;
		}
		
		public static Vector3 PointOfRoofSide(int side, Transform tform) {
			if (side == 0) { // right
				return tform.TransformPoint(3, 0, 0);
			}
			if (side == 1) { // forward
				return tform.TransformPoint(0, 0, 3);
			}
			if (side == 2) { // left
				return tform.TransformPoint(-3, 0, 0);
			}
			if (side == 3) { // back
				return tform.TransformPoint(0, 0, -3);
			}
			return Vector3.zero;

		}

		public static bool CheckOtherRoofOrBuildingsForRoof(int other, Transform tform, LayerMask mask) {
			// Uses PointOfFloorSide, whose offsets match PointOfRoofSide. Any collider within 0.2
			// counts, with no box filter.
			Collider[] colliders = Physics.OverlapSphere(PointOfFloorSide(other, tform), 0.2f, mask);
			return colliders.Length > 0;
		}
		
		public static Vector3 RoofPointForFloor(Transform tform) {
			// The 3.7 offset here and in FloorPointForRoof cancel out, so each method maps between
			// a floor and its roof in both directions.
			return tform.TransformPoint(0, 3.7f, 0);
		}

		public static Vector3 FloorPointForRoof(Transform tform) {
			return tform.TransformPoint(0, -3.7f, 0);
		}
		
/*==========GARDEN==========*/
		public static int GardenSideOfLocalPoint(Vector3 point) {
			// Same dominant-axis sorting, applied to garden plots.
			int side = 0;
			if (Mathf.Abs(point.x) > Mathf.Abs(point.z)) {
				side = point.x > 0 ? 0 : 2;
			}
			else {
				side = point.z > 0 ? 1 : 3;
			}
			return side;
		}
		
		/// <summary>
		/// Garden neighbours are 2 units apart, closer than the 3 used for floors and roofs.
		/// </summary>
		public static Vector3 PointOfGardenSide(int side, Transform tform) {
			if (side == 0) { // right
				return tform.TransformPoint(2, 0, 0);
			}
			if (side == 1) { // forward
				return tform.TransformPoint(0, 0, 2);
			}
			if (side == 2) { // left
				return tform.TransformPoint(-2, 0, 0);
			}
			if (side == 3) { // back
				return tform.TransformPoint(0, 0, -2);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Garden version of the neighbour probe: radius 2, a horizontal box under 1, and local y
		/// between -1 and 0.4.
		/// </summary>
		public static bool CheckOtherGardenOrBuildingsForGarden(int other, Transform tform, LayerMask mask) {
			Vector3 otherPoint = PointOfGardenSide(other, tform);
			Collider[] colliders = Physics.OverlapSphere(PointOfGardenSide(other, tform), 2, mask);
			int num = 0;
			foreach(Collider col in colliders) {
				Vector3 relative = tform.InverseTransformPoint(col.transform.position) - tform.InverseTransformPoint(otherPoint);
				if (Mathf.Abs(relative.x) < 1 && Mathf.Abs(relative.z) < 1 && relative.y > -1 && relative.y < 0.4f) {
					num++;
				}
			}
			return num > 0;
		}
	
	}
}
