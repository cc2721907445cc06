/*
 * Stored data for one bush: id, world position and rotation.
 */
using UnityEngine;

public class BushesPRMS {
	public int id;
	public Vector3 position;
	public Quaternion rotation;
}
