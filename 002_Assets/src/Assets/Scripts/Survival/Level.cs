using UnityEngine;

namespace Survival {
	/// <summary>
	/// Level state: time of day and whether the player is under water
	/// </summary>
	public class Level : MonoBehaviour {
		public static Level Instance;

		/// <summary>
		/// Length of a whole day in seconds
		/// </summary>
		public float dayLength = 600f;

		/// <summary>
		/// Time since the day began
		/// </summary>
		public float dayTimer;

		/// <summary>
		/// Set by the player every frame
		/// </summary>
		public bool UnderWater;

		void Awake () {
			Instance = this;
		}

		void Update () {
			if (Game.Instance.state == Game.GameState.Game) {
				dayTimer = Mathf.Repeat (dayTimer + Time.deltaTime, dayLength);
			}
		}
	}
}
