/*
 * Checks the main menu, the loading scene and the in-game UI: settings kept in PlayerPrefs, save
 * slots, scene changes through Loading, game states and their time scale, music and UI sounds,
 * tweens, and corner decorations. Tests begin on the main menu that GameTest loads and drive it
 * with click, key and wait commands. They then read the screen text, the printed output, scene
 * names and component fields.
 */
using System.Linq;
using Example;
using Survival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
	public class MenuTests : GameTest {
		/// <summary>
		/// Looked up by name on each use, because the player clone can be destroyed or replaced
		/// between scenes.
		/// </summary>
		static AudioSource Music { get { return Find ("MusicPlayer(Clone)").GetComponent<AudioSource> (); } }

		[Fact]
		public void MainMenuShowsSettingsContinueOnlyWithASaveAdAndEscape () {
			Assert.Contains ("[NewGame]", Screen);
			Assert.DoesNotContain ("[Continue]", Screen);
			Assert.Contains ("[SoundOn]", Screen);
			Assert.DoesNotContain ("[ad] video", Output);
			// The video ad is logged only after about a second on the menu.
			Run ("wait 1.2");
			Assert.Contains ("[ad] video", Output);

			// A save in slot 2 makes Continue appear. The menu reads saves when it loads, so the
			// scene is reloaded and stepped one frame.
			PlayerPrefs.SetString ("Save2", "<Save/>");
			PlayerPrefs.SetString ("SavingTime2", "1/2/2026 - 10:00");
			// Sound is switched off so the menu must show SoundOff. It is switched back on at the
			// end so that the static setting does not carry into later tests.
			Sounds.SoundEnabled = false;
			Engine.LoadScene ("MainMenu");
			Host.Frames (1);
			Assert.Contains ("[SoundOff]", Screen);
			Run ("click Continue");
			Assert.Contains ("[Slot2] 1/2/2026 - 10:00", Screen);
			Assert.Contains ("[Slot0] --------------", Screen);
			// The first Escape leaves the slot list and the second one quits.
			Run ("key Escape");
			Assert.Contains ("[NewGame]", Screen);
			Assert.False (Engine.quit);
			Run ("key Escape");
			Assert.True (Engine.quit);
			Sounds.SoundEnabled = true;
		}

		[Fact]
		public void SoundAndMusicSettingsAreKept () {
			Run ("click SoundOn", "click MusicOn");
			// Off is stored as -1 and on as 1. The fallbacks passed are the opposite values, so
			// these asserts fail unless the key was actually written.
			Assert.Equal (-1, PlayerPrefs.GetInt ("SoundEnabled", 1));
			Assert.Equal (-1, PlayerPrefs.GetInt ("MusicEnabled", 1));
			Assert.Contains ("[SoundOff]", Screen);
			Assert.Contains ("[MusicOff]", Screen);
			Assert.True (Music.mute);
			Assert.False (Music.isPlaying);
			Run ("click SoundOff", "click MusicOff");
			Assert.Equal (1, PlayerPrefs.GetInt ("SoundEnabled", -1));
			Assert.Equal (1, PlayerPrefs.GetInt ("MusicEnabled", -1));
			Assert.False (Music.mute);
			Assert.True (Music.isPlaying);
		}

		[Fact]
		public void StoreLinksOpen () {
			// Each of the three buttons prints one open-url line.
			Run ("click MoreApps", "click ReviewApp", "click NoAds");
			Assert.Contains ("[open url] market://search?q=pub:TORROREN", Output);
			// Carriage returns are stripped and the newline is included, so this matches only the
			// plain id and not the longer NoAds id that begins the same way.
			Assert.Contains ("[open url] market://details?id=com.fenvatia.survivalisland2\n", Output.Replace ("\r", ""));
			Assert.Contains ("[open url] market://details?id=com.fenvatia.survivalisland2pro", Output);
		}

		[Fact]
		public void NewGameLoadsThroughLoadingWithDefaults () {
			Run ("click NewGame");
			Assert.Equal ("Loading", Engine.sceneName);
			// After two frames the bar shows 0.30, and three more frames reach the Game scene.
			Host.Frames (2);
			Assert.Contains ("LoadingBar: 0.30", Screen);
			Host.Frames (3);
			Assert.Equal ("Game", Engine.sceneName);
			PlayerController player = PlayerController.Instance;
			// New-game defaults are full health, satiety 1, oxygen 20, the map then the dagger,
			// and half the day gone.
			Assert.Equal (player.maxHealth, player.Health);
			Assert.Equal (1, player.Satiety);
			Assert.Equal (20, player.Oxygen);
			Assert.Equal (new[] { Items.ItemType.Map, Items.ItemType.Dagger }, player.inventory.inventory.Select (i => i.type));
			Assert.Equal (Level.Instance.dayLength * 0.5f, Level.Instance.dayTimer);
			Assert.Contains ("[Start] Start", Screen);
		}

		[Fact]
		public void ContinueRefusesAnEmptySlotAndLoadsASavedOne () {
			NewGame ();
			// Saves slot 1 at (40, 35, 40). Picking the empty slot 0 stays on the main menu.
			Run ("goto 40 35 40", "key Escape", "click Saves", "click Save1", "click Menu", "click Continue", "click Slot0");
			Assert.Equal ("MainMenu", Engine.sceneName);
			Run ("click Slot1", "wait 0.2");
			Assert.Equal ("Game", Engine.sceneName);
			Assert.Equal (new Vector3 (40, 35, 40).ToString (), PlayerController.Instance.transform.position.ToString ());
		}

		[Fact]
		public void GameStatesPauseMapBagSavesRestartAndMenu () {
			Run ("click NewGame", "wait 0.2");
			// After loading, the game waits in None with time stopped until Start is clicked.
			Assert.Equal (Game.GameState.None, Game.Instance.state);
			Assert.Equal (0, Time.timeScale);
			Run ("click Start");
			Assert.Equal (Game.GameState.Game, Game.Instance.state);
			Assert.Equal (1, Time.timeScale);
			Assert.DoesNotContain ("[Start]", Screen);
			Assert.DoesNotContain ("[Map]", Screen);

			Run ("key Escape");
			Assert.Equal (Game.GameState.Pause, Game.Instance.state);
			// While the game is paused, the day timer does not move.
			float day = Level.Instance.dayTimer;
			Run ("wait 1");
			Assert.Equal (0, Time.timeScale);
			Assert.Equal (day, Level.Instance.dayTimer);
			Run ("click Saves");
			Assert.Contains ("[Save0]", Screen);
			Run ("click CloseSaves");
			Assert.Equal (Game.GameState.Pause, Game.Instance.state);
			Run ("key Escape");
			Assert.Equal (Game.GameState.Game, Game.Instance.state);

			Run ("click Bag");
			Assert.Equal (Game.GameState.Bag, Game.Instance.state);
			// Using the map item from the bag is what makes the Map button available afterwards.
			Run ("click Map");
			Run ("click CloseBag", "click Map");
			Assert.Equal (Game.GameState.Map, Game.Instance.state);
			Assert.Contains ("Map of the island", Screen);
			Run ("key Escape");
			Assert.Equal (Game.GameState.Game, Game.Instance.state);

			// Restart goes back through the Loading scene.
			Run ("click Pause", "click Restart");
			Assert.Equal ("Loading", Engine.sceneName);
			Run ("wait 0.2", "click Start", "click Pause", "click Menu");
			Assert.Equal ("MainMenu", Engine.sceneName);
		}

		[Fact]
		public void MusicFadesAndUISoundsPlayWhenSoundIsOn () {
			Assert.Equal (1, Music.volume);
			NewGame ();
			Run ("wait 2");
			// Music fades from 1 on the menu to 0.2 within 2 s of play.
			Assert.Equal (0.2f, Music.volume, 3);
			Sounds.SoundEnabled = true;
			Run ("click Bag");
			AudioSource ui = Find ("UISounds(Clone)").GetComponent<AudioSource> ();
			// Opening the bag plays its sound as a one-shot, while the pause button sets and plays
			// the click clip.
			Assert.Equal ("Sounds/inventory", ui.lastOneShot.name);
			Run ("click CloseBag", "click Pause");
			Assert.Equal ("Sounds/click", ui.clip.name);
			Assert.True (ui.isPlaying);
			// With sound off, a click plays nothing.
			ui.Stop ();
			Sounds.SoundEnabled = false;
			Run ("click Play");
			Assert.False (ui.isPlaying);
			Sounds.SoundEnabled = true;
			// Death reaches Lose after about 3 s, and two seconds later the music is back at full
			// volume.
			PlayerController.Instance.Health = 0;
			Run ("wait 3.1");
			Assert.Equal (Game.GameState.Lose, Game.Instance.state);
			Run ("wait 2");
			Assert.Equal (1, Music.volume);

			// A music player and a UI sound player placed in a scene are the ones that play
			Object.Destroy (Music.gameObject);
			Object.Destroy (ui.gameObject);
			// One frame lets the destroyed players go before the hand-made ones are added.
			Host.Frames (1);
			GameObject placed = new GameObject ("MusicPlayer");
			MusicPlayer music = placed.AddComponent<MusicPlayer> ();
			music.audioSource = placed.AddComponent<AudioSource> ();
			placed = new GameObject ("UISounds");
			AudioSource sounds = placed.AddComponent<AudioSource> ();
			placed.AddComponent<UISounds> ().audioSource = sounds;
			// After the menu loads, the hand-made players are the ones in use and no clones are
			// spawned.
			Run ("click Menu");
			Assert.Same (music, MusicPlayer.Instance);
			Assert.Equal ("Sounds/click", sounds.clip.name);
			Assert.Null (Find ("MusicPlayer(Clone)"));
			Assert.Null (Find ("UISounds(Clone)"));
		}

		[Fact]
		public void TweensPulseAndRestore () {
			NewGame ();
			Run ("click Bag", "click Map", "click CloseBag");
			Image map = Find ("Map").GetComponent<Image> ();
			Vector2 size = map.rectTransform.sizeDelta;
			// The map button's size pulses, and clicking Map restores it.
			Run ("wait 0.3");
			Assert.NotEqual (size.x, map.rectTransform.sizeDelta.x);
			Run ("click Map");
			Assert.Equal (size.x, map.rectTransform.sizeDelta.x);

			Run ("key Escape", "click Play");
			// Low health fades the health bar. Full health restores its alpha at once, without
			// running a frame.
			PlayerController.Instance.Health = 20;
			Run ("wait 0.3");
			Assert.True (Game.Instance.healthBar.color.a < 1);
			PlayerController.Instance.Health = 100;
			Assert.Equal (1, Game.Instance.healthBar.color.a);
		}

		[Fact]
		public void BordsSitInTheLowerCornersAndThingsSpinInPlay () {
			Camera cam = Camera.main;
			// Both decorations sit at the bottom corners of a 1280-wide screen at depth 8.
			Assert.Equal (cam.ScreenToWorldPoint (new Vector3 (0, 0, 8)).ToString (), Find ("BordLeft").transform.position.ToString ());
			Assert.Equal (cam.ScreenToWorldPoint (new Vector3 (1280, 0, 8)).ToString (), Find ("BordRight").transform.position.ToString ());
			Assert.True (Find ("BordLeft").transform.position.x < cam.transform.position.x);
			Assert.True (Find ("BordRight").transform.position.y < cam.transform.position.y);

			Run ("click NewGame", "wait 0.2");
			Transform model = Find ("Crystal0").transform.GetChild (0);
			// Before Start, time is stopped and the crystal model does not turn. Half a second of
			// play then leaves its yaw at about 10 degrees.
			Quaternion before = model.localRotation;
			Run ("wait 0.5");
			Assert.Equal (before.eulerAngles.y, model.localRotation.eulerAngles.y);
			Run ("click Start", "wait 0.5");
			Assert.Equal (10, model.localRotation.eulerAngles.y, 0);
		}
	}
}
