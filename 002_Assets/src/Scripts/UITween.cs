using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI sprite geometric tweening
/// </summary>
public class UITween : MonoBehaviour {
	/// <summary>
	/// Available tweening types
	/// </summary>
	public enum Type {
		alpha,
		size
	}

	/// <summary>
	/// Active tweening type
	/// </summary>
	public Type type;

	/// <summary>
	/// Image sprites for tweening
	/// </summary>
	public Image[] sprites;

	private Vector2[] originalSizes;
	
	/// <summary>
	/// Switch on tweening
	/// </summary>
	private bool _enabled;

	/// <summary>
	/// Interpolating characteristic parameter (alpha canal or image size)
	/// </summary>
	private float alpha;

	/// <summary>
	/// Alpha canal speed
	/// </summary>
	public float speed;
	
	/// <summary>
	/// Enabling or disabling tweening
	/// </summary>
	/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
	public bool Enabled {
		get {
			return _enabled;
		}
		set {
			if (_enabled != value) {
				switch (type) {
				case Type.alpha:
					if (!value) {
						// Set sprite's alpha to maximum
						alpha = 1;
						foreach (Image sprite in sprites) {
							Color color = sprite.color;
							color.a = 1;
							sprite.color = color;
						}
					}
					break;
				case Type.size:
					if (!value) {
						if (originalSizes != null) {
							for (int i = 0; i < sprites.Length; ++i) {
								// The sizes captured in Start are restored when tweening is
								// switched off.
								sprites [i].rectTransform.sizeDelta = originalSizes[i];
							}
						}
					}
					break;
				}
				_enabled = value;
			}
		}
	}

	void Start () {
		if (type == Type.size) {
			// Sizes are captured only if the type is size at Start, and FixedUpdate relies on them
			// for that type.
			originalSizes = new Vector2[sprites.Length];
			for (int i = 0; i < sprites.Length; ++i) {
				originalSizes [i] = sprites [i].rectTransform.sizeDelta;
			}
		}
	}

	void FixedUpdate () {
		if (_enabled) {
			alpha += Time.fixedDeltaTime*speed;
			// alpha wraps from 1 back to -1, so one full pulse lasts 2/speed seconds.
			if (alpha > 1) {
				alpha -= 2;
			}

			float alphaAbs = Mathf.Clamp01 (Mathf.Abs (alpha));
			
			switch (type) {
			case Type.alpha:
				foreach (Image sprite in sprites) {
					Color color = sprite.color;
					// Unlike UITextTween, there is no lower bound, so the image fades fully to 0
					// in the middle of each cycle.
					color.a = alphaAbs;
					sprite.color = color;
				}
				break;
			case Type.size:
				// The size runs from 0.75 of the original (alphaAbs 1) to 1.25 (alphaAbs 0).
				float scale = 1.25f - alphaAbs*0.5f;
				for (int i = 0; i < sprites.Length; ++i) {
					sprites[i].rectTransform.sizeDelta = originalSizes[i]*scale;
				}
				break;
			}
		}
	}
}
