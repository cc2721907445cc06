/*
 * Burns a campfire down: while the game runs, the timer drops each physics step, and in the last
 * tenth of lifeTime the light and the three emitters fade linearly to zero. Once the timer runs
 * out, everything is switched off a single time, and the bonfire then removes itself when the
 * player is more than 30 units away.
 */
using UnityEngine;


namespace Survival {
	public class Bonfire : MonoBehaviour {
		public Light fireLight;
		public float maxLightIntensity = 2;
		private float lightIntensity;

		public ParticleSystem flame;
		public float flameRate = 10;
		public ParticleSystem smoke;
		public float smokeRate = 5;
		public ParticleSystem sparks;
		public float sparksRate = 5;

		public float lifeTime = 300;
		public float timer;
		private bool off;

		void Start () {
		}

		void FixedUpdate () {
			if (Game.Instance.state != Game.GameState.Game) return;

			if (timer > 0) {
				timer -= Time.fixedDeltaTime;
				if (timer < lifeTime * 0.1f) {
					// Example: lifeTime 300 and timer 15 give t = 0.5, so intensity 1 with the
					// default maximum of 2 and flame rate 5.
					float t = Mathf.Clamp01(10 * timer / lifeTime);
					fireLight.intensity = t * maxLightIntensity;
					flame.emissionRate = t * flameRate;
					smoke.emissionRate = t * smokeRate;
					sparks.emissionRate = t * sparksRate;
				}
			} else if (!off) {
				fireLight.intensity = 0;
				flame.emissionRate = 0;
				smoke.emissionRate = 0;
				sparks.emissionRate = 0;
				fireLight.enabled = false;
				flame.gameObject.SetActive(false);
				smoke.gameObject.SetActive(false);
				sparks.gameObject.SetActive(false);
				// Setting this flag ends the shutdown branch, so the distance check below runs
				// from the next step on.
				off = true;
			} else {
				float distance = Vector3.Distance(PlayerController.Instance.transform.position, transform.position);
				if (distance > 30) {
					Building.Instance.bonfires.Remove(transform);
					Destroy(gameObject);
				}
			}
		}
	}
}
