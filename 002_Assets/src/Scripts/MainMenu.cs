using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// UnityAds
using UnityEngine.Advertisements;

/// <summary>
/// Main menu controller
/// </summary>
public class MainMenu : MonoBehaviour {
	/// <summary>
	/// The new game button (free and pro version)
	/// </summary>
	public GameObject newGameButton;

	/// <summary>
	/// The continue button (free and pro version)
	/// </summary>
	public GameObject continueButton;

	/// <summary>
	/// The sound enabling button (free and pro version)
	/// </summary>
	public GameObject soundButtonOn;

	/// <summary>
	/// The sound disabling button (free and pro version)
	/// </summary>
	public GameObject soundButtonOff;

	/// <summary>
	/// The music enabling button (free and pro version)
	/// </summary>
	public GameObject musicButtonOn;

	/// <summary>
	/// The music disabling button (free and pro version)
	/// </summary>
	public GameObject musicButtonOff;
	
	/// <summary>
	/// The main menu layer (free and pro version)
	/// </summary>
	public GameObject mainLayer;

	/// <summary>
	/// The saves menu layer (free and pro version)
	/// </summary>
	public GameObject savesLayer;

	/// <summary>
	/// The text labels for saves dates (free and pro version)
	/// </summary>
	public Text[] saveDates;

	/// <summary>
	/// If true - this save slot is used already (free and pro version)
	/// </summary>
	private bool[] saveExist;

	void Awake () {
	}

	// Use this for initialization
	void Start () {
		// When the marker key is missing, every PlayerPrefs entry is erased, including saves and
		// sound settings. The marker is then written, so the erase happens only once.
		if (!PlayerPrefs.HasKey ("ISLAND_2.1.2")) {
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.SetInt ("ISLAND_2.1.2", 0);
		}
		ShowMain ();

		soundButtonOn.SetActive (Sounds.SoundEnabled);
		soundButtonOff.SetActive (!Sounds.SoundEnabled);

		musicButtonOn.SetActive (Sounds.MusicEnabled);
		musicButtonOff.SetActive (!Sounds.MusicEnabled);

		// The game scene may hand over a paused or changed time scale through LoadMenu.
		Time.timeScale = 1;

		MusicPlayer.Instance.Enabled (Sounds.MusicEnabled);
		MusicPlayer.Instance.MaxVolume ();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Label's init and show continue button (free and pro version)
		saveExist = new bool[saveDates.Length];
		bool hasSave = false;
		for (int i = 0; i < saveDates.Length; ++i) {
			// A slot counts as used only when its "Save"+i key exists. The stored time is shown
			// only for used slots, and placeholder dashes are shown otherwise.
			saveExist [i] = PlayerPrefs.HasKey ("Save" + i);
			saveDates [i].text = saveExist [i] ? PlayerPrefs.GetString ("SavingTime" + i, "--------------") : "--------------";
			if (saveExist [i]) {
				hasSave = true;
			}
		}
		// Continue appears only if at least one slot is used.
		continueButton.SetActive (hasSave);

		// Waiting, then show ad-video
		StartCoroutine(OnShowAd());
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			// Escape returns from the saves layer to the main layer; on the main layer it quits
			// the app.
			OnEscapeButton  ();
		}
	}

	/// <summary>
	/// Show main menu (free and pro version)
	/// </summary>
	private void ShowMain () {
		mainLayer.SetActive (true);
		savesLayer.SetActive (false);
	}

	/// <summary>
	/// Show saves menu (free and pro version)
	/// </summary>
	private void ShowSaves () {
		mainLayer.SetActive (false);
		savesLayer.SetActive (true);
	}

	/// <summary>
	/// Escape button handler (free and pro version)
	/// </summary>
	public void OnEscapeButton () {
		if (savesLayer.activeSelf) {
			ShowMain ();
		} else {
			Application.Quit ();
		}
	}

	/// <summary>
	/// New game button handler (free and pro version)
	/// </summary>
	public void OnNewGameButton () {
		UISounds.PlayClick ();
		// -1 tells Game.Start to begin a new game instead of loading a slot.
		Game.saveNum = -1;
		Application.LoadLevel ("Loading");
	}

	/// <summary>
	/// Continue button handler (free and pro version)
	/// </summary>
	public void OnContinueButton () {
		UISounds.PlayClick ();
		ShowSaves ();
	}

	/// <summary>
	/// Start game with a save slot
	/// </summary>
	/// <param name="saveNum">Save slot number (free and pro version)</param>
	public void OnLoadGame (int saveNum) {
		// Empty slots ignore the press, and saveNum must be within the saveDates length.
		if (saveExist[saveNum]) {
			UISounds.PlayClick ();
			Game.saveNum = saveNum;
			Application.LoadLevel ("Loading");
		}
	}

	/// <summary>
	/// Sound disabling handler (free and pro version)
	/// </summary>
	public void OnSoundOnButton () {
		// Sound is turned off before the click, so this click stays silent.
		Sounds.SoundEnabled = false;
		UISounds.PlayClick ();
		soundButtonOn.SetActive (false);
		soundButtonOff.SetActive (true);
	}

	/// <summary>
	/// Sound enabling handler (free and pro version)
	/// </summary>
	public void OnSoundOffButton () {
		// Sound is turned on before the click, so this click is heard.
		Sounds.SoundEnabled = true;
		UISounds.PlayClick ();
		soundButtonOn.SetActive (true);
		soundButtonOff.SetActive (false);
	}

	/// <summary>
	/// Music disabling handler (free and pro version)
	/// </summary>
	public void OnMusicOnButton () {
		UISounds.PlayClick ();
		musicButtonOn.SetActive (false);
		musicButtonOff.SetActive (true);
		Sounds.MusicEnabled = false;
		MusicPlayer.Instance.Enabled (false);
	}

	/// <summary>
	/// Music enabling handler (free and pro version)
	/// </summary>
	public void OnMusicOffButton () {
		UISounds.PlayClick ();
		musicButtonOn.SetActive (true);
		musicButtonOff.SetActive (false);
		Sounds.MusicEnabled = true;
		MusicPlayer.Instance.Enabled (true);
	}

	/// <summary>
	/// Show more apps handler (free and pro version)
	/// </summary>
	public void OnMoreAppsButton () {
		Application.OpenURL ("market://search?q=pub:TORROREN");
	}

	/// <summary>
	/// Rate app handler (free and pro version)
	/// </summary>
	public void OnReviewAppButton () {
		Application.OpenURL ("market://details?id=com.fenvatia.survivalisland2");
	}

	/// <summary>
	/// Show pro version info handler (pro versionn)
	/// </summary>
	public void OnNoAdsButton () {
		Application.OpenURL ("market://details?id=com.fenvatia.survivalisland2pro");
	}

	/// <summary>
	/// Show ad-video (free and pro version)
	/// </summary>
	public static void ShowAd () {
		if (Advertisement.IsReady ("video")) {
			Advertisement.Show ("video");
		}
	}

	private IEnumerator OnShowAd () {
		// The ad is shown 1.2 seconds after the menu starts.
		yield return new WaitForSeconds (1.2f);
		ShowAd ();
	}

	private void WaitingCallbackHandler () {
		MusicPlayer.Instance.Play ();
	}
	
}
