using UnityEngine;

namespace Survival {
	/// <summary>
	/// First person view of the player
	/// </summary>
	public class FirstPersonController : MonoBehaviour {
		/// <summary>
		/// Turns the player to the yaw
		/// </summary>
		public void SetYRotation (float y) {
			transform.rotation = Quaternion.Euler (0, y, 0);
		}
	}
}
