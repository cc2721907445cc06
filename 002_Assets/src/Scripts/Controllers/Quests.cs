/*
 * Holds the crystal count and publishes itself as Instance once Start runs.
 */
namespace Survival {
	using UnityEngine;

	public class Quests : MonoBehaviour {
		public static Quests Instance;

		private int crystalCount;
		public int CrystalCount {
			get {
				return crystalCount;
			}
			set {
				crystalCount = value;
				// Each set rewrites the label, e.g. count 3 with max 10 shows "3/10".
				Game.Instance.crystalCount.text = crystalCount.ToString() + '/' + crystalMaxCount.ToString();
			}
		}
		public int crystalMaxCount;

		void Start () {
			Instance = this;
		}
	}
}
