/*
 * Stored data for one stone: id, world position and rotation.
 */
using UnityEngine;

public class StonesPRMS {
	public int id;
	public Vector3 position;
	public Quaternion rotation;
}
