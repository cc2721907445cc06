namespace Survival {
	using UnityEngine;
	
	/// <summary>
	/// Holder of main data about weapons
	/// </summary>
	[System.Serializable]
	public class Weapon {
		/// <summary>
		/// Available weapon types
		/// </summary>
		public enum WeaponType {
			/// <summary>
			/// Unity stores this enum by its integer value, so inserting or reordering members
			/// changes which type existing assets and prefabs refer to.
			/// </summary>
			Dagger,
			Hammer,
			Axe,
			Spear,
			Bow
		}
		
		/// <summary>
		/// Weapon type
		/// </summary>
		public WeaponType type;

		/// <summary>
		/// Attached model
		/// </summary>
		public GameObject model;

		/// <summary>
		/// Weapon damage
		/// </summary>
		public float damage;

		/// <summary>
		/// Weapon stone damage multiplyer
		/// </summary>
		public float stoneDamage;

		/// <summary>
		/// Weapon wood damage multiplyer
		/// </summary>
		public float woodDamage;

		/// <summary>
		/// Weapon attack extra distance
		/// </summary>
		public float distance;
		
		/// <summary>
		/// Weapon attack delay
		/// </summary>
		public float delay;
		
		/// <summary>
		/// Weapon sprite for selecting
		/// </summary>
		public Sprite sprite;

		/// <summary>
		/// Attack animation name
		/// </summary>
		public string attackAnimationName;
		
		/// <summary>
		/// Take out animation name
		/// </summary>
		public string takeOutAnimationName;
	}
}
