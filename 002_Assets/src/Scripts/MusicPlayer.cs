using UnityEngine;

/// <summary>
/// Music player and controller
/// </summary>
public class MusicPlayer : MonoBehaviour {
	private static MusicPlayer instance;
	
	/// <summary>
	/// Link to audio source
	/// </summary>
	public AudioSource audioSource;

	/// <summary>
	/// Maximal music volume
	/// </summary>
	[Range(0,1)]
	public float maxVolume = 1f;

	/// <summary>
	/// Minimal music volume
	/// </summary>
	[Range(0,1)]
	public float minVolume = 0.2f;
	
	/// <summary>
	/// Slider value
	/// </summary>
	private float volume = 1f;

	/// <summary>
	/// Volume changing to minimum or maximum statement
	/// </summary>
	private bool volumeChanging;

	/// <summary>
	/// True - volume changing to maximum, false - to minimum
	/// </summary>
	private bool isOn;

	/// <summary>
	/// Access to singleton
	/// </summary>
	/// <value>The instance.</value>
	public static MusicPlayer Instance {
		get {
			// The first access with no instance loads the "MusicPlayer" prefab from Resources,
			// which must carry this component.
			if (instance == null) {
				GameObject newMusicPlayer = (GameObject)Instantiate(Resources.Load ("MusicPlayer")); 
				instance = newMusicPlayer.GetComponent<MusicPlayer> ();
			}
			return instance;
		}
	}
	
	void Awake () {
		// Only the first instance registers itself, and a later one leaves the static reference
		// unchanged.
		if (instance == null)
		{
			instance = this;
		}
	}
	// Use this for initialization
	void Start () {
		// Music keeps playing across scene loads.
		DontDestroyOnLoad (this);
	}
	
	// Update is called once per frame
	void Update () {
		if (volumeChanging) {
			if (isOn) {
				// The volume moves 0.5 per second; for example, going from 0.2 to 1 takes 1.6 s.
				// The fade uses scaled time, so it stalls while the time scale is 0.
				volume += Time.deltaTime * 0.5f;
				if (volume > maxVolume) {
					volume = maxVolume;
					volumeChanging = false;
				}
				audioSource.volume = volume;
			} else {
				volume -= Time.deltaTime * 0.5f;
				if (volume < minVolume) {
					volume = minVolume;
					volumeChanging = false;
				}
				audioSource.volume = volume;
			}
		}
	}

	/// <summary>
	/// Handler for button starting volume changing to maximum
	/// </summary>
	public void MaxVolume () {
		isOn = true;
		volumeChanging = true;
	}


	/// <summary>
	/// Handler for button starting volume changing to minimum
	/// </summary>
	public void MinVolume () {
		isOn = false;
		volumeChanging = true;
	}

	/// <summary>
	/// Music enabling or disabling
	/// </summary>
	/// <param name="value">If true - music enabling, otherwize - disabling</param>
	public void Enabled (bool value) {
		// Muting as well as stopping the source keeps a later Play from being heard while music is
		// disabled.
		audioSource.mute = !value;
		if (value) {
			audioSource.Play ();
		} else {
			audioSource.Stop ();
		}
	}

	public void Pause () {
		audioSource.Pause ();
	}

	public void Play () {
		// This respects the player's music setting, unlike Enabled, which forces the state.
		if (Sounds.MusicEnabled) {
			audioSource.Play ();
		}
	}
}
