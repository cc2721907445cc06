/*
 * Flies a shot arrow under physics and finds hits by raycasting along the path covered since the
 * last frame, so a hit between two frame positions is still found. StartArrow must run before
 * anything happens; it builds the layer mask, launches the rigidbody and sets the first ray start.
 */
using UnityEngine;


namespace Survival {
	public class Arrow : MonoBehaviour {
		public float lifeTime;
		public int enemyLayer;
		public int[] collisionLayers;
		int layerMask;

		bool started;

		Vector3 prevPos;
		Rigidbody rigidbody;

		public float damage;

		void Start () {

		}
	
		void Update () {
			if (started && Game.Instance.state == Game.GameState.Game) {
				if (lifeTime > 0) {
					lifeTime -= Time.deltaTime;

					Vector3 currentPos = this.transform.position;
					Ray ray = new Ray(prevPos, currentPos - prevPos);
					float distance = Vector3.Distance(prevPos, currentPos);

					RaycastHit hitInfo = new RaycastHit();
					// A hit on any collision layer ends the arrow; only the enemy layer with a
					// HitableObject on the hit rigidbody takes damage.
					if (Physics.Raycast(ray, out hitInfo, distance, layerMask)) {
						if (hitInfo.collider.gameObject.layer == enemyLayer) {
							HitableObject hitable = hitInfo.collider.attachedRigidbody != null ? hitInfo.collider.attachedRigidbody.gameObject.GetComponent<HitableObject>() : null;
							if (hitable != null) {
								// Damage is scaled by 0.8 to 1.2, so a base of 10 deals between 8
								// and 12.
								hitable.GetHit(damage * Random.Range(0.8f, 1.2f));
								UISounds.PlaySoundWithAudioSource("bag");
								PlayerController.Instance.bowTargetLabelTimer = 4;
								PlayerController.Instance.bowTarget = hitInfo.collider.attachedRigidbody != null ? hitInfo.collider.attachedRigidbody.gameObject.GetComponent<Animal>() : null;
							}
						}
						Destroy(this.gameObject);
					}
					// Turns the arrow along its latest movement direction.
					this.transform.LookAt(currentPos + (currentPos - prevPos));

					prevPos = currentPos;
				} else {
					Destroy(this.gameObject);
				}
			}
		}

		public void StartArrow (Vector3 velocity) {
			layerMask = 0;
			foreach (int cl in collisionLayers) {
				// Each listed layer number sets its bit, so layers 8 and 9 give mask 768.
				layerMask = layerMask | (1 << cl);
			}

			rigidbody = this.gameObject.GetComponent<Rigidbody>();

			started = true;

			prevPos = transform.position;

			rigidbody.isKinematic = false;
			rigidbody.velocity = velocity;
		}
	}
}
