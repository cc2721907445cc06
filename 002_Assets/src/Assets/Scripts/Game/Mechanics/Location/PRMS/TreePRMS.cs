/*
 * Tree record; removed trees aren't spawned, and the matrix places far copies.
 */
using UnityEngine;

public class TreePRMS {
	public int id;
	public bool removed;
	public Vector3 position;
	public Quaternion rotation;
	public Matrix4x4 locToWorldMatrix;
}
