using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI text geometric tweening
/// </summary>
public class UITextTween : MonoBehaviour {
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
	/// The minimum tweening value.
	/// </summary>
	[Range(0,1)]
	public float tweeningMinValue;

	/// <summary>
	/// Texts for tweening
	/// </summary>
	public Text[] texts;
	
	private Vector2[] originalSizes;

	/// <summary>
	/// Switch on tweening
	/// </summary>
	private bool _enabled;

	/// <summary>
	/// Interpolating characteristic parameter (alpha canal or text sixe)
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
						// Set text's alpha to maximum
						alpha = 1;
						foreach (Text text in texts) {
							Color color = text.color;
							color.a = 1;
							text.color = color;
						}
					}
					break;
				case Type.size:
					if (!value) {
						// originalSizes is filled in Start, so disabling before Start leaves the
						// sizes untouched.
						if (originalSizes != null) {
							for (int i = 0; i < texts.Length; ++i) {
								texts [i].rectTransform.sizeDelta = originalSizes[i];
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
			// Sizes are captured only when the type is size at Start, so switching to size later
			// has no stored sizes.
			originalSizes = new Vector2[texts.Length];
			for (int i = 0; i < texts.Length; ++i) {
				originalSizes [i] = texts [i].rectTransform.sizeDelta;
			}
		}
	}
	
	void FixedUpdate () {
		if (_enabled) {
			// Wave form
			alpha += Time.fixedDeltaTime*speed;
			// alpha cycles from -1 to 1 and wraps by 2, so its absolute value forms a triangle
			// wave running 1→0→1. One cycle lasts 2/speed seconds; with speed 1, that is 2 s.
			if (alpha > 1) {
				alpha -= 2;
			}

			// Absolut rectificated wave form
			float alphaAbs = Mathf.Clamp01 (Mathf.Abs (alpha));

			switch (type) {
			case Type.alpha:
				// Tweening with '(1-tweeningMinValue)' in case if necessary to other tweening signs
				foreach (Text text in texts) {
					Color color = text.color;
					// With tweeningMinValue 0.3, the alpha swings between 0.3 and 1.
					color.a = tweeningMinValue + (alphaAbs)*(1-tweeningMinValue);
					text.color = color;
				}
				break;
			case Type.size:
				// The scale is 0.75 when alphaAbs is 1 and 1.25 when alphaAbs is 0.
				float scale = 1.25f - alphaAbs*0.5f;
				for (int i = 0; i < texts.Length; ++i) {
					texts[i].rectTransform.sizeDelta = originalSizes[i]*scale;
				}
				break;
			}
		}
	}
}
