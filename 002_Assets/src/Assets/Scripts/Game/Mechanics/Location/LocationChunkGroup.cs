/*
 * Streams the trees, stones, bushes and animals of one rectangular map area that is split into a
 * 2x2 grid of chunks. The constructor keeps only the records inside the area. SetCurrent, SetNear
 * and SetFar then switch the area between three detail levels. Current spawns every chunk's
 * objects and registers its animals. Near does the same only for chunks set in a 2x2 mask and
 * treats the rest as far. Far removes spawned objects, disables animals and draws all trees as one
 * combined mesh.
 */
using UnityEngine;
using System.Collections.Generic;

using Survival;
using Survival.Animals;

public class LocationChunkGroup {
	/// <summary>
	/// None is the state until the first switch, so the first SetCurrent or SetFar call always does
	/// its work.
	/// </summary>
	public enum LocationChunkGroupState {None, Current, Near, Far};

	public LocationChunkGroupState state;
	/// <summary>
	/// Root transform for the area; every chunk parent and the far-tree object hang under it.
	/// </summary>
	private Transform tform;

	/// <summary>
	/// Area bounds in map x/z: the Vector2 y component holds world z throughout this class.
	/// </summary>
	public Vector2 minPosition;
	public Vector2 maxPosition;
	public Vector2 center;

	/// <summary>
	/// Indexed [x, z]; index 0 is the lower half of that axis and 1 the upper half.
	/// </summary>
	public LocationChunk[,] chunks;
	/// <summary>
	/// Object that carries the combined mesh of the trees drawn as far; it is null while no such
	/// mesh exists.
	/// </summary>
	private Transform farTreesParent;

	public LocationController location;
	public List<TreePRMS> trees;
	public List<StonesPRMS> stones;
	public List<BushesPRMS> bushes;
	public List<AnimalPRMS> animals;

	public LocationChunkGroup(Vector2 _minPosition, Vector2 _maxPosition, int xIndex, int zIndex, LocationController _location, List<TreePRMS> readedTrees, List<StonesPRMS> readedStones, List<BushesPRMS> readedBushes, List<AnimalPRMS> readedAnimals) {
		state = LocationChunkGroupState.None;

		minPosition = _minPosition;
		maxPosition = _maxPosition;
		// Midpoint of the area; it places the root and is the split point between the quarters.
		center = Vector2.Lerp(minPosition, maxPosition, 0.5f);

		// The root name uses two-digit indexes, so group (3, 7) becomes __Location_03_07.
		tform = new GameObject("__Location_" + xIndex.ToString("D2") + "_" + zIndex.ToString("D2")).transform;
		tform.position = new Vector3(center.x, 0, center.y);
		tform.rotation = Quaternion.Euler(0, 0, 0);

		chunks = new LocationChunk[2,2];
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				// Each quarter spans half the area on both axes. For min (0, 0) and max (100,
				// 100), chunk [1, 0] gets min (50, 0) and max (100, 50).
				Vector2 min = minPosition + Vector2.Scale(maxPosition - minPosition, new Vector2(0.5f * x,       0.5f * y));
				Vector2 max = minPosition + Vector2.Scale(maxPosition - minPosition, new Vector2(0.5f * (x + 1), 0.5f * (y + 1)));
				chunks[x, y] = new LocationChunk(min, max, tform);
			}
		}

		location = _location;

		trees = new List<TreePRMS>();
		foreach (TreePRMS t in readedTrees) {
			// Bounds are half-open: a record exactly on minPosition is kept and one exactly on
			// maxPosition is excluded. The same rule is repeated for stones, bushes and animals
			// below.
			if (t.position.x >= minPosition.x && t.position.x < maxPosition.x && t.position.z >= minPosition.y && t.position.z < maxPosition.y) {
				trees.Add(t);
			}
		}

		stones = new List<StonesPRMS>();
		foreach (StonesPRMS t in readedStones) {
			if (t.position.x >= minPosition.x && t.position.x < maxPosition.x && t.position.z >= minPosition.y && t.position.z < maxPosition.y) {
				stones.Add(t);
			}
		}

		bushes = new List<BushesPRMS>();
		foreach (BushesPRMS t in readedBushes) {
			if (t.position.x >= minPosition.x && t.position.x < maxPosition.x && t.position.z >= minPosition.y && t.position.z < maxPosition.y) {
				bushes.Add(t);
			}
		}

		animals = new List<AnimalPRMS>();
		foreach (AnimalPRMS t in readedAnimals) {
			if (t.position.x >= minPosition.x && t.position.x < maxPosition.x && t.position.z >= minPosition.y && t.position.z < maxPosition.y) {
				animals.Add(t);
			}
		}
	}

	/// <summary>
	/// Returns at once when already current, so repeated calls do no work after the first switch.
	/// </summary>
	public void SetCurrent () {
		if (state == LocationChunkGroupState.Current) return;
		state = LocationChunkGroupState.Current;

		SetCurrentTrees();
		SetCurrentStones();
		SetCurrentBushes();
		SetCurrentAnimals();
	}

	/// <summary>
	/// Has no early return because the mask can change while the state stays Near. Each helper
	/// compares the mask with what is already spawned and builds or removes only the difference.
	/// </summary>
	public void SetNear (bool[,] chunkMask) {
		state = LocationChunkGroupState.Near;

		SetNearTrees(chunkMask);
		SetNearStones(chunkMask);
		SetNearBushes(chunkMask);
		SetNearAnimals(chunkMask);
	}

	/// <summary>
	/// Returns at once when already far, so repeated calls do not rebuild the combined tree mesh.
	/// </summary>
	public void SetFar () {
		if (state == LocationChunkGroupState.Far) return;
		state = LocationChunkGroupState.Far;

		SetFarTrees();
		SetFarStones();
		SetFarBushes();
		SetFarAnimals();
	}

	/// <summary>
	/// Registers every animal of the area in the controller list for its type. Matching is by id,
	/// so an animal already listed is only re-enabled and never added twice.
	/// </summary>
	private void SetCurrentAnimals () {
		foreach (AnimalPRMS a in animals) {
			List<AnimalPair> animalPairs = null;
			// Types not handled here leave animalPairs null and are skipped.
			switch (a.type) {
				case AnimalType.Goat: animalPairs = location.animalController.goatsData.animalInstances; break;
				case AnimalType.Sheep: animalPairs = location.animalController.sheepsData.animalInstances; break;
				case AnimalType.Boar: animalPairs = location.animalController.boarsData.animalInstances; break;
				case AnimalType.Bear: animalPairs = location.animalController.bearsData.animalInstances; break;
				case AnimalType.Wolf: animalPairs = location.animalController.wolfsData.animalInstances; break;
				case AnimalType.Deinonychus: animalPairs = location.animalController.deinonychusesData.animalInstances; break;
				case AnimalType.TRex: animalPairs = location.animalController.trexesData.animalInstances; break;
				case AnimalType.Triceratops: animalPairs = location.animalController.triceratopsesData.animalInstances; break;
			}
			if (animalPairs != null) {
				bool found = false;
				foreach (AnimalPair b in animalPairs) {
					if (b.parameters.id == a.id) {
						found = true;
						a.enabled = true;
						break;
					}
				}
				// The new pair references this same AnimalPRMS object, so later enabled changes
				// from SetNearAnimals or SetFarAnimals reach the listed entry.
				if (!found) {
					AnimalPair pair = new AnimalPair();
					pair.parameters = a;
					a.enabled = true;
					animalPairs.Add(pair);
				}
			}
		}
	}

	/// <summary>
	/// Works per quarter. Masked-in quarters register and enable their animals as SetCurrentAnimals
	/// does; masked-out quarters only clear enabled and leave the pairs in the controller lists.
	/// </summary>
	private void SetNearAnimals (bool[,] chunkMask) {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunkMask[x, y]) {
					foreach (AnimalPRMS a in animals) {
						// Uses the same half-open bounds as the constructor, so an animal matches
						// at most one quarter.
						if (a.position.x >= chunks[x, y].minPosition.x && a.position.x < chunks[x, y].maxPosition.x && a.position.z >= chunks[x, y].minPosition.y && a.position.z < chunks[x, y].maxPosition.y) {
							List<AnimalPair> animalPairs = null;
							switch (a.type) {
								case AnimalType.Goat: animalPairs = location.animalController.goatsData.animalInstances; break;
								case AnimalType.Sheep: animalPairs = location.animalController.sheepsData.animalInstances; break;
								case AnimalType.Boar: animalPairs = location.animalController.boarsData.animalInstances; break;
								case AnimalType.Bear: animalPairs = location.animalController.bearsData.animalInstances; break;
								case AnimalType.Wolf: animalPairs = location.animalController.wolfsData.animalInstances; break;
								case AnimalType.Deinonychus: animalPairs = location.animalController.deinonychusesData.animalInstances; break;
								case AnimalType.TRex: animalPairs = location.animalController.trexesData.animalInstances; break;
								case AnimalType.Triceratops: animalPairs = location.animalController.triceratopsesData.animalInstances; break;
							}
							if (animalPairs != null) {
								bool found = false;
								foreach (AnimalPair b in animalPairs) {
									if (b.parameters.id == a.id) {
										found = true;
										a.enabled = true;
										break;
									}
								}
								if (!found) {
									AnimalPair pair = new AnimalPair();
									pair.parameters = a;
									a.enabled = true;
									animalPairs.Add(pair);
								}
							}
						}
					}
				} else {
					foreach (AnimalPRMS a in animals) {
						if (a.position.x >= chunks[x, y].minPosition.x && a.position.x < chunks[x, y].maxPosition.x && a.position.z >= chunks[x, y].minPosition.y && a.position.z < chunks[x, y].maxPosition.y) {
							a.enabled = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only disables; pairs that were already added stay in the controller lists.
	/// </summary>
	private void SetFarAnimals () {
		foreach (AnimalPRMS a in animals) {
			a.enabled = false;
		}
	}

	/// <summary>
	/// A quarter that already has a stones parent is left as it is, so repeated calls never
	/// duplicate stones.
	/// </summary>
	private void SetCurrentStones () {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].stonesParent == null) {
					chunks[x, y].stonesParent = new GameObject("NearStones_" + x + "_" + y).transform;
					chunks[x, y].stonesParent.position = new Vector3(center.x, 0, center.y);
					chunks[x, y].stonesParent.rotation = Quaternion.Euler(0, 0, 0);
					chunks[x, y].stonesParent.parent = tform;
					foreach (StonesPRMS t in stones) {
						if (t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
							GameObject go = (GameObject)GameObject.Instantiate(location.stonePrefab, t.position, t.rotation);
							go.name = "Stone_" + t.id;
							// Setting the parent keeps each stone at its world position from the
							// record, so placing the parent at the area centre does not shift the
							// stones.
							go.transform.parent = chunks[x, y].stonesParent;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Masked-in quarters are spawned as in SetCurrentStones; masked-out quarters lose their whole
	/// stones parent along with its children.
	/// </summary>
	private void SetNearStones (bool[,] chunkMask) {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunkMask[x, y]) {
					if (chunks[x, y].stonesParent == null) {
						chunks[x, y].stonesParent = new GameObject("NearStones_" + x + "_" + y).transform;
						chunks[x, y].stonesParent.position = new Vector3(center.x, 0, center.y);
						chunks[x, y].stonesParent.rotation = Quaternion.Euler(0, 0, 0);
						chunks[x, y].stonesParent.parent = tform;
						foreach (StonesPRMS t in stones) {
							if (t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
								GameObject go = (GameObject)GameObject.Instantiate(location.stonePrefab, t.position, t.rotation);
								go.name = "Stone_" + t.id;
								go.transform.parent = chunks[x, y].stonesParent;
							}
						}
					}
				} else {
					// A destroyed parent compares equal to null under Unity's object equality once
					// destruction completes, which lets a later call rebuild that quarter.
					if (chunks[x, y].stonesParent != null) {
						GameObject.Destroy(chunks[x, y].stonesParent.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes every quarter's stones; nothing replaces them at far range.
	/// </summary>
	private void SetFarStones () {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].stonesParent != null) {
					GameObject.Destroy(chunks[x, y].stonesParent.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as SetCurrentStones, using the bush prefab and Bush_ names.
	/// </summary>
	private void SetCurrentBushes () {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].bushesParent == null) {
					chunks[x, y].bushesParent = new GameObject("NearBushes_" + x + "_" + y).transform;
					chunks[x, y].bushesParent.position = new Vector3(center.x, 0, center.y);
					chunks[x, y].bushesParent.rotation = Quaternion.Euler(0, 0, 0);
					chunks[x, y].bushesParent.parent = tform;
					foreach (BushesPRMS t in bushes) {
						if (t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
							GameObject go = (GameObject)GameObject.Instantiate(location.bushPrefab, t.position, t.rotation);
							go.name = "Bush_" + t.id;
							go.transform.parent = chunks[x, y].bushesParent;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Works the same way as SetNearStones, for bushes.
	/// </summary>
	private void SetNearBushes (bool[,] chunkMask) {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunkMask[x, y]) {
					if (chunks[x, y].bushesParent == null) {
						chunks[x, y].bushesParent = new GameObject("NearBushes_" + x + "_" + y).transform;
						chunks[x, y].bushesParent.position = new Vector3(center.x, 0, center.y);
						chunks[x, y].bushesParent.rotation = Quaternion.Euler(0, 0, 0);
						chunks[x, y].bushesParent.parent = tform;
						foreach (BushesPRMS t in bushes) {
							if (t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
								GameObject go = (GameObject)GameObject.Instantiate(location.bushPrefab, t.position, t.rotation);
								go.name = "Bush_" + t.id;
								go.transform.parent = chunks[x, y].bushesParent;
							}
						}
					}
				} else {
					if (chunks[x, y].bushesParent != null) {
						GameObject.Destroy(chunks[x, y].bushesParent.gameObject);
					}
				}
			}
		}
	}

	private void SetFarBushes () {
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].bushesParent != null) {
					GameObject.Destroy(chunks[x, y].bushesParent.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Entering the current state first drops the combined far mesh. It then spawns one tree object
	/// per record in every quarter that has no trees parent yet.
	/// </summary>
	private void SetCurrentTrees () {
		if (farTreesParent != null) {
			// The runtime Mesh is destroyed separately, because destroying the GameObject does not
			// free a mesh asset.
			GameObject.Destroy(farTreesParent.GetComponent<MeshFilter>().sharedMesh);
			GameObject.Destroy(farTreesParent.gameObject);
		}

		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].treesParent == null) {
					chunks[x, y].treesParent = new GameObject("NearTrees_" + x + "_" + y).transform;
					chunks[x, y].treesParent.position = new Vector3(center.x, 0, center.y);
					chunks[x, y].treesParent.rotation = Quaternion.Euler(0, 0, 0);
					chunks[x, y].treesParent.parent = tform;
					foreach (TreePRMS t in trees) {
						// Trees flagged removed are not spawned.
						if (!t.removed && t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
							GameObject go = (GameObject)GameObject.Instantiate(location.treePrefab, t.position, t.rotation);
							go.name = "Tree_" + t.id;
							go.transform.parent = chunks[x, y].treesParent;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Spawns masked-in quarters and removes masked-out ones. It rebuilds the combined far mesh
	/// only when that changes which trees are near.
	/// </summary>
	private void SetNearTrees (bool[,] chunkMask) {
		// Turns false when any quarter's trees parent is created or destroyed in this call.
		bool farTreesUpToDate = true;
		// True when at least one quarter is masked out and so needs far trees.
		bool hasFarChunks = false;
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunkMask[x, y]) {
					if (chunks[x, y].treesParent == null) {
						farTreesUpToDate = false;
						chunks[x, y].treesParent = new GameObject("NearTrees_" + x + "_" + y).transform;
						chunks[x, y].treesParent.position = new Vector3(center.x, 0, center.y);
						chunks[x, y].treesParent.rotation = Quaternion.Euler(0, 0, 0);
						chunks[x, y].treesParent.parent = tform;
						foreach (TreePRMS t in trees) {
							if (!t.removed && t.position.x >= chunks[x, y].minPosition.x && t.position.x < chunks[x, y].maxPosition.x && t.position.z >= chunks[x, y].minPosition.y && t.position.z < chunks[x, y].maxPosition.y) {
								GameObject go = (GameObject)GameObject.Instantiate(location.treePrefab, t.position, t.rotation);
								go.name = "Tree_" + t.id;
								go.transform.parent = chunks[x, y].treesParent;
							}
						}
					}
				} else {
					hasFarChunks = true;
					if (chunks[x, y].treesParent != null) {
						farTreesUpToDate = false;
						GameObject.Destroy(chunks[x, y].treesParent.gameObject);
					}
				}
			}
		}

		// The mesh is also stale when a far mesh exists with no far quarters, or is missing while
		// some exist. Example: coming from Far with quarter [0, 0] masked in, that quarter's
		// parent is created, so the mesh is rebuilt without its trees.
		farTreesUpToDate = farTreesUpToDate && hasFarChunks == (farTreesParent != null);

		if (!farTreesUpToDate) {
			if (farTreesParent != null) {
				GameObject.Destroy(farTreesParent.GetComponent<MeshFilter>().sharedMesh);
				GameObject.Destroy(farTreesParent.gameObject);
			}
			// The far object stays at the origin with no rotation because each tree's
			// locToWorldMatrix already places its copy in world space.
			farTreesParent = new GameObject("FarTrees").transform;
			farTreesParent.position = new Vector3(0, 0, 0);
			farTreesParent.rotation = Quaternion.Euler(0, 0, 0);
			farTreesParent.parent = tform;

			// A temporary instance used only to read the far-tree mesh and material; it is
			// destroyed at the end.
			GameObject gameObject = GameObject.Instantiate(location.treeFarPrefab);

			List<TreePRMS> farTrees = new List<TreePRMS>();
			foreach (TreePRMS t in trees) {
				// The quarter comes from comparing with the centre, which matches the chunk
				// bounds: a tree with x below center.x is in column 0.
				int x = t.position.x < center.x ? 0 : 1;
				int y = t.position.z < center.y ? 0 : 1;
				if (!chunkMask[x, y]) {
					farTrees.Add(t);
				}
			}
			CombineInstance[] combine = new CombineInstance[farTrees.Count];

			Material mainMaterial = gameObject.GetComponent<MeshRenderer>().sharedMaterial;
			Mesh mainMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

			for (int i = 0; i < farTrees.Count; i++) { 
				// Removed trees keep their slot but add no mesh.
				combine[i].mesh = farTrees[i].removed ? null : mainMesh;
				combine[i].transform = farTrees[i].locToWorldMatrix;
			}
			
			MeshFilter farTreesMeshFilter = farTreesParent.gameObject.AddComponent<MeshFilter>();
			// The new mesh is both the filter's mesh and its sharedMesh, so CombineMeshes fills
			// the mesh that is drawn.
			farTreesMeshFilter.mesh = new Mesh();
			farTreesMeshFilter.sharedMesh.CombineMeshes(combine);
			
			MeshRenderer farTreesMeshRenderer = farTreesParent.gameObject.AddComponent<MeshRenderer>();
			farTreesMeshRenderer.receiveShadows = false;
			farTreesMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			farTreesMeshRenderer.material = mainMaterial;

			GameObject.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Drops the old far mesh and every near trees parent. It then draws all trees of the area as
	/// one combined mesh, using the same steps as the rebuild in SetNearTrees.
	/// </summary>
	private void SetFarTrees () {
		if (farTreesParent != null) {
			GameObject.Destroy(farTreesParent.GetComponent<MeshFilter>().sharedMesh);
			GameObject.Destroy(farTreesParent.gameObject);
		}

		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++) {
				if (chunks[x, y].treesParent != null) {
					GameObject.Destroy(chunks[x, y].treesParent.gameObject);
				}
			}
		}

		farTreesParent = new GameObject("FarTrees").transform;
		farTreesParent.position = new Vector3(0, 0, 0);
		farTreesParent.rotation = Quaternion.Euler(0, 0, 0);
		farTreesParent.parent = tform;

		GameObject gameObject = GameObject.Instantiate(location.treeFarPrefab);
		
		CombineInstance[] combine = new CombineInstance[trees.Count];

		Material mainMaterial = gameObject.GetComponent<MeshRenderer>().sharedMaterial;
		Mesh mainMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

		for (int i = 0; i < trees.Count; i++) { 
			combine[i].mesh = trees[i].removed ? null : mainMesh;
			combine[i].transform = trees[i].locToWorldMatrix;
		}
		
		MeshFilter farTreesMeshFilter = farTreesParent.gameObject.AddComponent<MeshFilter>();
		farTreesMeshFilter.mesh = new Mesh();
		farTreesMeshFilter.sharedMesh.CombineMeshes(combine);
		
		MeshRenderer farTreesMeshRenderer = farTreesParent.gameObject.AddComponent<MeshRenderer>();
		farTreesMeshRenderer.receiveShadows = false;
		farTreesMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		farTreesMeshRenderer.material = mainMaterial;

		GameObject.Destroy(gameObject);
	}
}
