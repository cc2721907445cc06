using UnityEngine;

/// <summary>
/// Manager of data about sounds and musics
/// </summary>
public class Sounds {

	/// <summary>
	/// Singleton
	/// </summary>
	private static Sounds Instance;

	/// <summary>
	/// If true - sound enabled, otherwize - disabled
	/// </summary>
	private bool soundEnabled;

	/// <summary>
	/// Gets or sets a value indicating whether sound is enabled.
	/// </summary>
	/// <value><c>true</c> if sound enabled; otherwise, <c>false</c>.</value>
	public static bool SoundEnabled {
		get {
			if (Instance == null) {
				Instance = new Sounds ();
			}
			// The first access creates the instance, which reads both settings from PlayerPrefs.
			return Instance.soundEnabled;
		}
		set {
			if (Instance == null) {
				Instance = new Sounds ();
			}
			// Settings are stored as 1 or -1 and read back with "> 0". A missing key defaults to
			// 1, so both settings start enabled.
			PlayerPrefs.SetInt ("SoundEnabled", value ? 1 : -1);
			Instance.soundEnabled = value;
		}
	}
	
	/// <summary>
	/// If true - music enabled, otherwize - disabled
	/// </summary>
	private bool musicEnabled;

	/// <summary>
	/// Gets or sets a value indicating whether music is enabled.
	/// </summary>
	/// <value><c>true</c> if music enabled; otherwise, <c>false</c>.</value>
	public static bool MusicEnabled {
		get {
			if (Instance == null) {
				Instance = new Sounds ();
			}
			return Instance.musicEnabled;
		}
		set {
			if (Instance == null) {
				Instance = new Sounds ();
			}
			PlayerPrefs.SetInt ("MusicEnabled", value ? 1 : -1);
			Instance.musicEnabled = value;
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Sounds"/> class.
	/// </summary>
	public Sounds () {
		soundEnabled = PlayerPrefs.GetInt ("SoundEnabled", 1) > 0;
		musicEnabled = PlayerPrefs.GetInt ("MusicEnabled", 1) > 0;
	}
}
