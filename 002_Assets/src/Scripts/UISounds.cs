using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sounds and audio list
/// </summary>
public class UISounds : MonoBehaviour {

	/// <summary>
	/// UISounds singleton
	/// </summary>
	private static UISounds Instance;

	/// <summary>
	/// The audio source.
	/// </summary>
	public AudioSource audioSource;

	/// <summary>
	/// Sounds dictionary instance
	/// </summary>
	private Dictionary<string, AudioClip> dictionary;

	/// <summary>
	/// Load universal sound emitter
	/// </summary>
	private static void LoadInstance () {
		// The "UISounds" prefab in Resources must have this component with its audioSource
		// assigned.
		GameObject uiSoundsGameObject = Instantiate (Resources.Load<GameObject>("UISounds"));
		Instance = uiSoundsGameObject.GetComponent<UISounds> ();
		// Instantiate has already run Awake, which set Instance and called Init when none existed;
		// this call rebuilds the dictionary.
		Instance.Init ();
		DontDestroyOnLoad (uiSoundsGameObject);
	}

	/// <summary>
	/// Init sounds lists
	/// </summary>
	private void Init () {
		dictionary = new Dictionary<string, AudioClip>();
		// These keys are the names that PlaySound accepts. An unknown name throws
		// KeyNotFoundException, and adding a key twice throws ArgumentException.
		dictionary.Add ("click", Resources.Load<AudioClip>("Sounds/click"));
		dictionary.Add ("attack", Resources.Load<AudioClip>("Sounds/attack"));
		dictionary.Add ("food", Resources.Load<AudioClip>("Sounds/food"));
		dictionary.Add ("death", Resources.Load<AudioClip>("Sounds/death"));
		dictionary.Add ("bag", Resources.Load<AudioClip>("Sounds/bag"));
		dictionary.Add ("inventory", Resources.Load<AudioClip>("Sounds/inventory"));
		dictionary.Add ("paper", Resources.Load<AudioClip>("Sounds/paper"));
		dictionary.Add ("tree", Resources.Load<AudioClip>("Sounds/tree"));
		dictionary.Add ("mining", Resources.Load<AudioClip>("Sounds/mining"));
	}

	/// <summary>
	/// Play sound by name
	/// </summary>
	public void Play (string clipName) {
		// PlayOneShot lets sounds overlap, whereas PlayWithAudioSource swaps the clip and cuts off
		// whatever was playing.
		audioSource.PlayOneShot (dictionary [clipName]);
	}

	private void PlayWithAudioSource (string clipName) {
		Instance.audioSource.clip = dictionary [clipName];
		audioSource.Play ();
	}

	/// <summary>
	/// Play "click" sound
	/// </summary>
	public static void PlayClick () {
		// When sound is disabled, the prefab is never loaded.
		if (Sounds.SoundEnabled) {
			if (Instance == null) {
				LoadInstance ();
			}
			Instance.PlayWithAudioSource ("click");
		}
	}

	/// <summary>
	/// Play standart sounds by name
	/// </summary>
	public static void PlaySound (string clipName) {
		if (Sounds.SoundEnabled) {
			if (Instance == null) {
				LoadInstance ();
			}
			Instance.Play (clipName);
		}
	}

	/// <summary>
	/// Play sound by name via Audio Source. More slowly than using PlayOneShot
	/// </summary>
	public static void PlaySoundWithAudioSource (string clipName) {
		if (Sounds.SoundEnabled) {
			if (Instance == null) {
				LoadInstance ();
			}
			Instance.PlayWithAudioSource (clipName);
		}
	}

	void Awake () {
		// Only the first instance registers, initializes and survives scene loads.
		if (Instance == null) {
			Instance = this;
			Init ();
			DontDestroyOnLoad (gameObject);
		}
	}
}
