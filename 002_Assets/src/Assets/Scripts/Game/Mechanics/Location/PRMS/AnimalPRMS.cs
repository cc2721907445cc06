/*
 * Data for one placed animal: id, kind, spawn position, enabled.
 */
using UnityEngine;
using Survival.Animals;

public class AnimalPRMS {
	public int id;
	public AnimalType type;
	public Vector3 position;
	public bool enabled;
}
