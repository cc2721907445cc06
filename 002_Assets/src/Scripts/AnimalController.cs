/*
 * Each frame goes through the animal pairs of all eight kinds. A pair whose parameters are enabled
 * and that has not spawned yet gets an instance of its kind's prefab at the stored position. After
 * that, its animal is hidden while the parameters are disabled and shown again once they are
 * enabled. The spawned flag, set on the first instantiation, keeps a pair from spawning twice.
 */
using UnityEngine;
using System.Collections.Generic;
using Survival;
using Survival.Animals;

/// <summary>
/// Spawns the animals of the location's enabled animal pairs, hides the disabled ones
/// </summary>
public class AnimalController : MonoBehaviour {
	[System.Serializable]
	public class AnimalData {
		public GameObject prefab;
		public List<AnimalPair> animalInstances;
	}

	public AnimalData goatsData;
	public AnimalData sheepsData;
	public AnimalData boarsData;
	public AnimalData bearsData;
	public AnimalData wolfsData;
	public AnimalData deinonychusesData;
	public AnimalData trexesData;
	public AnimalData triceratopsesData;

	void Update () {
		UpdateAnimals (goatsData);
		UpdateAnimals (sheepsData);
		UpdateAnimals (boarsData);
		UpdateAnimals (bearsData);
		UpdateAnimals (wolfsData);
		UpdateAnimals (deinonychusesData);
		UpdateAnimals (trexesData);
		UpdateAnimals (triceratopsesData);
	}

	void UpdateAnimals (AnimalData data) {
		foreach (AnimalPair pair in data.animalInstances) {
			if (pair.animal == null) {
				// A dead or lost animal is not respawned
				if (pair.parameters.enabled && !pair.spawned) {
					GameObject go = (GameObject)Instantiate (data.prefab, pair.parameters.position, Quaternion.identity);
					// A prefab named Wolf and id 3 give the object name Wolf_3.
					go.name = data.prefab.name + "_" + pair.parameters.id;
					pair.animal = go.GetComponent<Animal> ();
					pair.spawned = true;
				}
				continue;
			}
			// A dead animal is neither hidden nor shown here.
			if (pair.animal.IsDead) {
				continue;
			}
			if (!pair.parameters.enabled && !pair.animal.isHidden) {
				// Not started yet: it hides itself in Start
				if (pair.animal.agent == null) {
					// This flag is cleared again below if the parameters turn enabled before the
					// animal starts.
					pair.animal.needHide = true;
				} else {
					pair.animal.Hide ();
				}
			} else if (pair.parameters.enabled) {
				pair.animal.needHide = false;
				if (pair.animal.isHidden) {
					pair.animal.Unhide ();
				}
			}
		}
	}
}
