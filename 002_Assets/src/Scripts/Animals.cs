using UnityEngine;
using Survival.Animals;

namespace Survival.Animals {
	/// <summary>
	/// Kinds of animals
	/// </summary>
	public enum AnimalType {
		Goat,
		Sheep,
		Boar,
		Bear,
		Wolf,
		Deinonychus,
		TRex,
		Triceratops
	}

	/// <summary>
	/// Location's parameters of an animal and the animal spawned for them
	/// </summary>
	public class AnimalPair {
		public AnimalPRMS parameters;
		/// <summary>
		/// Compares null both before spawning and after the spawned object is destroyed.
		/// </summary>
		public Animal animal;
		/// <summary>
		/// Stays true after the animal is gone, which is what stops a respawn.
		/// </summary>
		public bool spawned;
	}
}

/// <summary>
/// Spawn points of the scene's animals, one group per kind
/// </summary>
public class Animals : MonoBehaviour {
	[System.Serializable]
	public class AnimalPoints {
		public Transform parentOfPoints;
		public AnimalType type;
	}

	public AnimalPoints goats;
	public AnimalPoints sheep;
	public AnimalPoints boars;
	public AnimalPoints bears;
	public AnimalPoints wolfs;
	public AnimalPoints deinonychuses;
	public AnimalPoints trexes;
	public AnimalPoints triceratopses;
}
