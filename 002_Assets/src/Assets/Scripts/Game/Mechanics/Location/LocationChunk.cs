/*
 * Holds the x/z bounds of one quarter of a chunk group and the parents of its spawned trees,
 * stones and bushes.
 */
using UnityEngine;

public class LocationChunk {
	public Vector2 minPosition;
	public Vector2 maxPosition;

	public Transform treesParent;
	public Transform stonesParent;
	public Transform bushesParent;

	public LocationChunk (Vector2 _minPosition, Vector2 _maxPosition, Transform tform) {
		minPosition = _minPosition;
		maxPosition = _maxPosition;
	}
}
