namespace Survival {
	using UnityEngine;

	public class Quests : MonoBehaviour {
		public static Quests Instance;

		private int cristalCount;
		public int CristalCount {
			get {
				return cristalCount;
			}
			set {
				cristalCount = value;
				Game.Instance.crystalCount.text = cristalCount.ToString() + '/' + crystalMaxCount.ToString();
			}
		}
		public int crystalMaxCount;

		void Start () {
			Instance = this;
		}
	}
}
