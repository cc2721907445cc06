using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Survival;
using static Survival.Buildings;

// UnityAds
using UnityEngine.Advertisements;

/// <summary>
/// Main game controller
/// </summary>
public class Game : MonoBehaviour {
	/// <summary>
	/// Available game states
	/// </summary>
	public enum GameState {
		/// <summary>
		/// Awake starts in None, and Update holds the time scale at 0 until another state is set.
		/// </summary>
		None,
		Action,
		Game,
		Pause,
		Lose,
		Map,
		Bag,
		Saves
	}
	
	// Time counter for advertising simulation
	private float _adTime;

	// If true - rewarded advertising simulating
	private bool _adRewarded;

	// If true - simple advertising simulating
	private bool _adSimple;

	// Singleton
	public static Game Instance;
	
	/// <summary>
	/// Active state
	/// </summary>
	public GameState state;

	/// <summary>
	/// Time scale during win and lose state
	/// </summary>
	public float winAndLoseTimeScale = 1f;

	/**
	 * All game panels
	 */
	public GameObject gameGUI;
	public GameObject pauseGUI;
	public GameObject loseGUI;
	public GameObject actionGUI;
	public GameObject mapGUI;
	public GameObject bagGUI;
	public GameObject buildingGUI;
	public GameObject savesGUI;

	/**
	 * buttons images
	 */
	public Image attackButtonSprite;
	public Image actionButtonSprite;
	public Image weaponButtonSprite;

	/**
	 * Craft UIbar object
	 */
	public GameObject craftUI;

	/**
	 * Container UIbar object
	 */
	public GameObject containerUI;

	/**
	 * Bonfire UIbar object
	 */
	public GameObject bonfireUI;

	/**
	 * Main player parameters (health, satiety) changes indication
	 */
	public Image healthBar;
	public Image redRect;
	public Image satietyBar;
	
	public UITween healthBarTweener;
	public GameObject healthBarHighlight;

	public UITween satietyBarTweener;
	public GameObject satietyBarHighlight;

	/**
	 * Player's oxygen level indication under the water
	 */
	public Image oxygenBar;
	public GameObject oxygenBarGO;

	/**
	 * Torch charge indication
	 */
	public Image torchButtonFilling;

	/**
	 * Collected Crystals count label
	 */
	public Text crystalCount;

	/**
	 * Enemy health bar indication
	 */
	public GameObject enemyBar;
	public Image enemyBarProgress;
	public Text enemyBarLabel;

	/**
	 * Tree health bar indication
	 */
	public GameObject treeBar;
	public Image treeBarProgress;
	public Text treeBarLabel;

	/**
	 * Stone health bar indication
	 */
	public GameObject stoneBar;
	public Image stoneBarProgress;
	
	/**
	 * Container health bar indication
	 */
	public GameObject containerBar;
	public Text containerBarLabel;
	
	/**
	 * Bonfire and Furnace health bar indication
	 */
	public GameObject funcBuildingsBar;
	public Image funcBuildingsBarProgress;
	public Text funcBuildingsBarLabel;
	
	/**
	 * Buttons
	 */
	public EasyJoystick joystick;
	public Button attackButton;
	public EventTrigger attackButtonTrigger;
	public Button actionButton;
	public Button buildingCancelButton;
	public Button destroingButton;
	public Button jumpButton;
	public Button healthButton;
	public Button satietyButton;
	public Button mapButton;
	public Button bagButton;
	public Button weaponButton;
	public Button torchButton;
	public InventoryUI inventoryUI;

	/// <summary>
	/// Active save number or -1 (this will be a new game)
	/// </summary>
	public static int saveNum;

	/// <summary>
	/// Saves dates labels
	/// </summary>
	public Text[] saveDates;
	
	void Awake () {
		// Set in Awake so other objects can reach Game.Instance from their own Start.
		Instance = this;
		state = GameState.None;
	}
	
	// Use this for initialization
	void Start () {
		// This begins a fade toward the minimum music volume, and LoseCallbackHandler fades it
		// back up.
		MusicPlayer.Instance.MinVolume ();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// saveNum is a static field that the main menu sets before the scene loads; -1 means a new
		// game.
		SavedData.Load (saveNum, LocationController.Instance,
		                           PlayerController.Instance,
		                           Level.Instance,
		                           Building.Instance);

		mapButton.gameObject.SetActive (SavedData.mapUsed);

		// Label i shows the time stored under "SavingTime"+i, which is the same slot number that
		// OnSaveButton writes.
		for (int i = 0; i < saveDates.Length; ++i) {
			saveDates[i].text = PlayerPrefs.GetString ("SavingTime"+i, "--------------");
		}
	}

	// Update is called once per frame
	void Update () {
		// Update advertisement simulating time counter
		if (_adSimple && _adTime < 60f) {
			// Time.deltaTime is scaled, so this 60-second cooldown does not advance while the time
			// scale is 0 (None, Pause, Map, Bag, Saves).
			_adTime += Time.deltaTime;
			if (_adTime >= 60f) {
				_adTime = 0;
				_adSimple = false;
			}
		}
		
		// The tolerance checks write the time scale only when it differs, instead of reassigning
		// it every frame.
		switch (state) {
		case GameState.None:
			if (Time.timeScale > 0.00001f) {
				Time.timeScale = 0;
			}
			break;
		case GameState.Action:
			if (Time.timeScale < 0.99999f) {
				Time.timeScale = 1;
			}
			break;
		case GameState.Game:
			if (Time.timeScale < 0.99999f) {
				Time.timeScale = 1;
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Pause ();
			}
			break;
		case GameState.Pause:
			if (Time.timeScale > 0.00001f) {
				Time.timeScale = 0;
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Play ();
			}
			break;
		case GameState.Lose:
			// Lose assigns the value every frame, so changing winAndLoseTimeScale takes effect
			// immediately.
			Time.timeScale = winAndLoseTimeScale;
			if (Input.GetKeyDown  (KeyCode.Escape)) {
				LoadMenu ();
			}
			break;
		case GameState.Map:
			if (Time.timeScale > 0.00001f) {
				Time.timeScale = 0;
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnCloseMapButton ();
			}
			break;
		case GameState.Bag:
			if (Time.timeScale > 0.00001f) {
				Time.timeScale = 0;
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnCloseBagButton ();
			}
			break;
		case GameState.Saves:
			if (Time.timeScale > 0.00001f) {
				Time.timeScale = 0;
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				OnCloseSavesButton ();
			}
			break;
		}
		// This runs after any Escape handling above, so the panel swap lands in the same frame as
		// the state change.
		ShowGUI ();
	}

	void FixedUpdate () {
	}

	private void ShowGUI() {
		ShowSomeGUI (GameState.Game, gameGUI);
		ShowSomeGUI (GameState.Pause, pauseGUI);
		ShowSomeGUI (GameState.Lose, loseGUI);
		ShowSomeGUI (GameState.Action, actionGUI);
		ShowSomeGUI (GameState.Map, mapGUI);
		ShowSomeGUI (GameState.Bag, bagGUI);
		ShowSomeGUI (GameState.Saves, savesGUI);
	}

	/// <summary>
	/// SetActive is called only when activeSelf differs from the wanted state, so panels are not
	/// toggled every frame. Panels that have no state here, such as buildingGUI, are never touched.
	/// </summary>
	private void ShowSomeGUI(GameState _state, GameObject _gui) {
		if (state == _state && !_gui.activeSelf) {
			_gui.SetActive(true);
		} else if (state != _state && _gui.activeSelf) {
			_gui.SetActive(false);
		}
	}

	/// <summary>
	/// Change state to "Lose"
	/// </summary>
	public void Lose () {
		// The guard makes LoseCallbackHandler run only once, even if Lose is called repeatedly.
		if (state != GameState.Lose) {
			state = GameState.Lose;

			LoseCallbackHandler ();
		}
			
	}

	/// <summary>
	/// Play game
	/// </summary>
	public void Play () {
		UISounds.PlayClick ();
		state = GameState.Game;
	}

	/// <summary>
	/// Pause game
	/// </summary>
	public void Pause() {
		UISounds.PlayClick ();
		state = GameState.Pause;
		
		// About half of all pauses try to show an ad, and ShowAd still skips while the 60-second
		// cooldown is active.
		if (Random.Range (0f, 1f) > 0.5f) {
			ShowAdOnPause();
		}
	}

	/// <summary>
	/// Restart game
	/// </summary>
	public void Restart () {
		UISounds.PlayClick ();
		// The Loading scene loads "Game" again, and saveNum keeps its value, so the same slot is
		// reloaded.
		Application.LoadLevel ("Loading");
	}

	/// <summary>
	/// Load main menu
	/// </summary>
	public void LoadMenu () {
		UISounds.PlayClick ();
		Application.LoadLevel ("MainMenu");
	}

	/// <summary>
	/// Gui: Handler for canceling building
	/// </summary>
	public void OnCancelBuildingButton () {
		if (Building.Instance != null) {
			Building.Instance.Cancel ();
		}
	}

	/// <summary>
	/// Gui: Open saves
	/// </summary>
	public void OnOpenSavesButton () {
		state = GameState.Saves;
	}

	/// <summary>
	/// Gui: Close saves
	/// </summary>
	public void OnCloseSavesButton () {
		state = GameState.Pause;
	}

	/// <summary>
	/// Gui: Saving
	/// </summary>
	/// <param name="sn">Save number</param>
	public void OnSaveButton (int sn) {
		// The same string is saved with the slot and shown on its label.
		string d = System.DateTime.Now.ToShortDateString() + " - " + System.DateTime.Now.ToShortTimeString();
		SavedData.Save (sn, d, LocationController.Instance,
		                    PlayerController.Instance,
		                    Level.Instance,
		                    Building.Instance);

		// sn must be a valid index into saveDates.
		saveDates [sn].text = d;
		OnCloseSavesButton ();
	}

	/// <summary>
	/// Gui: Open bag
	/// </summary>
	public void OnOpenBagButton () {
		// The bag opens only during play, and any building in progress is cancelled first.
		if (state == GameState.Game) {
			Building.Instance.Cancel ();
			state = GameState.Bag;
			UISounds.PlaySound ("inventory");
		}

	}

	/// <summary>
	/// Gui: Close bag
	/// </summary>
	public void OnCloseBagButton () {
		// The crafting state is cleared before the bag is left, so the craft bar does not
		// reappear.
		if (inventoryUI.isCrafting) {
			inventoryUI.isCrafting = false;
		}
		inventoryUI.craftBar.SetActive (false);
		state = GameState.Game;
		UISounds.PlaySound ("inventory");
	}

	/// <summary>
	/// Gui: Open map
	/// </summary>
	public void OnShowMapButton ()	 {
		if (state == GameState.Game) {
			state = GameState.Map;
			UISounds.PlaySound ("paper");
		}
	}

	/// <summary>
	/// Gui: Close map
	/// </summary>
	public void OnCloseMapButton () {
		state = GameState.Game;
		UISounds.PlaySound ("paper");
	}

	/// <summary>
	/// Start building process
	/// </summary>
	/// <param name="type">Building type</param>
	/// <param name="itemType">Item type</param>
	public void OnStartBuildingButton (BuildingType type, Items.ItemType itemType) {
		// This hides every target bar, the torch and the weapon, and puts the item's sprite on the
		// attack button for the whole time building goes on.
		if (inventoryUI.isCrafting) {
			inventoryUI.isCrafting = false;
		}
		inventoryUI.craftBar.SetActive (false);
		Game.Instance.treeBar.SetActive (false);
		Game.Instance.enemyBar.SetActive (false);
		Game.Instance.stoneBar.SetActive (false);
		Game.Instance.containerBar.SetActive (false);
		Game.Instance.funcBuildingsBar.SetActive (false);
		PlayerController.Instance.torch.SetActive (false);
		PlayerController.Instance.TakeInWeapon ();
		attackButtonSprite.sprite = Items.SpriteOfItem (itemType);
		attackButtonSprite.enabled = true;
		Building.Instance.buildingType = type;
		PlayerController.Instance.isBuilding = true;
		state = GameState.Game;
	}

	/// <summary>
	/// Stop building
	/// </summary>
	public void OnStopBuildingButton () {
		state = GameState.Game;
		UISounds.PlayClick ();
	}

/*
	Ad

*/

	public void ShowAd() {
		// _adSimple blocks further ads until Update clears it after 60 seconds of game time.
		if (!_adSimple && Advertisement.IsReady ("video")) {
			Advertisement.Show("video");
			_adSimple = true;
		}
	}

	public void ShowAdOnPause() {
		ShowAd ();
	}

	private void LoseCallbackHandler() {
		Instance.state = GameState.Lose;
		MusicPlayer.Instance.Play ();
		MusicPlayer.Instance.MaxVolume ();
	}
}
