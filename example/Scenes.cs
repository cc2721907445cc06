// The host's part of Unity: the scenes and prefabs of the game built in code, with the components,
// fields, layers, tags and colliders that the scripts read (what the scene and prefab files would hold). Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using Survival;
using Survival.Animals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {
	/// <summary>
	/// The layer numbers are set on objects and also passed to scripts as fields, so both sides use
	/// these same constants.
	/// </summary>
	public static class Scenes {
		public const int TerrainLayer = 8, PlayerLayer = 9, EnemiesLayer = 10, TreesLayer = 11, StonesLayer = 12, ContainerLayer = 13, BuildingsLayer = 14;
		/// <summary>
		/// Base address given to the main menu's banner component.
		/// </summary>
		public const string BannerServer = "http://127.0.0.1:8000/banners/";

		// Registers the project settings, prefabs and scenes
		public static void Register () {
			// Sets the project values that scripts read through Application before any scene is
			// built.
			Application.companyName = "Fenvatia";
			Application.bundleIdentifier = "com.fenvatia.survivalisland2";
			// Prefabs are registered before the scenes, whose scripts load them by name.
			Prefabs ();
			Engine.RegisterScene ("MainMenu", MainMenuScene);
			Engine.RegisterScene ("Loading", LoadingScene);
			Engine.RegisterScene ("Game", GameScene);
		}

		/// <summary>
		/// A child gets a zero local position and rotation and a unit scale, so it sits exactly on
		/// its parent. A root object keeps the defaults.
		/// </summary>
		static GameObject Go (string name, Transform parent = null, params Type[] components) {
			GameObject go = new GameObject (name, components);
			if (parent != null) {
				go.transform.parent = parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
			}
			return go;
		}
		static GameObject Ui (string name, Transform parent, params Type[] components) {
			// RectTransform is put first in the list, so every UI object gets it ahead of its
			// other components.
			return Go (name, parent, new[] { typeof (RectTransform) }.Concat (components).ToArray ());
		}
		static Text Label (Transform parent, string name, string text) {
			Text t = Ui (name, parent, typeof (Text)).GetComponent<Text> ();
			t.text = text;
			return t;
		}
		static Image Bar (Transform parent, string name) {
			Image i = Ui (name, parent, typeof (Image)).GetComponent<Image> ();
			// Filled is the image type Host.Screen looks for when it prints a bar's fill.
			i.type = Image.Type.Filled;
			return i;
		}
		static Button Btn (Transform parent, string name, string label, UnityEngine.Events.UnityAction onClick = null) {
			// A button gets an Image, a Button and a child named Text at index 0. This is the same
			// shape InventoryUI.CreateButton builds, and the save slot code reads that label
			// through GetChild(0).
			Button b = Ui (name, parent, typeof (Image), typeof (Button)).GetComponent<Button> ();
			Label (b.transform, "Text", label);
			if (onClick != null) b.onClick.AddListener (onClick);
			return b;
		}
		static GameObject Panel (string name, Transform parent, bool active = true) {
			GameObject go = Ui (name, parent);
			// Passing false gives a panel that starts hidden until a script shows it.
			go.SetActive (active);
			return go;
		}
		static UITween Tween (GameObject go, UITween.Type type, params Image[] sprites) {
			UITween t = go.AddComponent<UITween> ();
			t.type = type;
			t.sprites = sprites;
			// Every tween here runs at speed 2.
			t.speed = 2;
			return t;
		}
		static T Collider<T> (GameObject go, Vector3 center) where T : Collider {
			T c = go.AddComponent<T> ();
			// Only box, sphere and capsule colliders take the center; any other collider type is
			// returned as added.
			if (c is BoxCollider b) b.center = center;
			if (c is SphereCollider s) s.center = center;
			if (c is CapsuleCollider k) k.center = center;
			return c;
		}
		static BoxCollider Box (GameObject go, Vector3 center, Vector3 size) {
			BoxCollider b = Collider<BoxCollider> (go, center);
			b.size = size;
			return b;
		}

		/*
		 * Prefabs
		 */
		static void Prefabs () {
			// Each prefab is registered under a name with a builder that makes a fresh object.
			Engine.Prefab ("MusicPlayer", () => {
				GameObject go = Go ("MusicPlayer", null, typeof (AudioSource), typeof (MusicPlayer));
				go.GetComponent<AudioSource> ().clip = Resources.Load<AudioClip> ("Music/theme");
				go.GetComponent<MusicPlayer> ().audioSource = go.GetComponent<AudioSource> ();
				return go;
			});
			Engine.Prefab ("UISounds", () => {
				GameObject go = Go ("UISounds", null, typeof (AudioSource), typeof (UISounds));
				go.GetComponent<UISounds> ().audioSource = go.GetComponent<AudioSource> ();
				return go;
			});

			// Each part name gets two prefabs: the placed part under Buildings/ and a
			// half-transparent preview under Buildings/Highlighted/.
			string[] parts = { "Floor", "Wall", "WallWindow", "WallDoor", "Roof", "Door", "Bonfire", "Garden" };
			foreach (string part in parts) {
				// The loop variable is captured per pass, so each builder makes its own part.
				Engine.Prefab ("Buildings/" + part, () => Part (part));
				Engine.Prefab ("Buildings/Highlighted/" + part, () => {
					GameObject go = Go (part + " preview", null, typeof (MeshRenderer), typeof (TempBuildingItem));
					TempBuildingItem item = go.GetComponent<TempBuildingItem> ();
					item.name = part + " preview";
					item.renderers = new Renderer[] { go.GetComponent<MeshRenderer> () };
					// The preview's tint keeps full colour at alpha 0.5, so it shows
					// half-transparent.
					item.renderers[0].material.SetColor ("_TintColor", new Color (1, 1, 1, 0.5f));
					return go;
				});
			}
			// The pumpkin only needs a renderer and no collider.
			Engine.Prefab ("Farming/Pumpkin", () => Go ("Pumpkin", null, typeof (MeshRenderer)));
		}

		// A building part, shaped so that Buildings' offsets meet: 3 m floors, walls 3 m high at 1.3 m, roofs 3.7 m above the floor
		static GameObject Part (string part) {
			// Every part is on the buildings layer with a renderer, and the switch adds the tag
			// and colliders for each name.
			GameObject go = Go (part);
			go.layer = BuildingsLayer;
			go.AddComponent<MeshRenderer> ();
			switch (part) {
			case "Floor":
				go.tag = "Floor";
				// The floor box is 2.96 m square, 4 cm under the 3 m spacing, so neighbouring
				// floors don't overlap. It is 0.2 m thick with its center 0.1 m up, so it sits on
				// the pivot.
				Box (go, new Vector3 (0, 0.1f, 0), new Vector3 (2.96f, 0.2f, 2.96f));
				break;
			case "Wall":
			case "WallWindow":
				go.tag = part == "Wall" ? "Wall" : "Window";
				// Centered 1.5 m up with a height of 3 m, the wall rises from the pivot to 3 m.
				// Both kinds share the box, and only the tag tells a window wall apart.
				Box (go, new Vector3 (0, 1.5f, 0), new Vector3 (2.96f, 3f, 0.2f));
				break;
			case "WallDoor":
				// Two posts and a lintel round a 1.5 m by 2.5 m opening for the door
				go.tag = "Door Way";
				// The posts are 0.73 m wide and centered at ±1.115 m. Their inner edges are at
				// 1.115 − 0.365 = 0.75, leaving a 1.5 m gap, and their outer edges at 1.48 match
				// the 2.96 m wall. The lintel fills the space from 2.5 m to 3 m.
				Box (go, new Vector3 (-1.115f, 1.5f, 0), new Vector3 (0.73f, 3f, 0.2f));
				Box (go, new Vector3 (1.115f, 1.5f, 0), new Vector3 (0.73f, 3f, 0.2f));
				Box (go, new Vector3 (0, 2.75f, 0), new Vector3 (1.5f, 0.5f, 0.2f));
				break;
			case "Roof":
				go.tag = "Roof";
				Box (go, Vector3.zero, new Vector3 (2.96f, 0.2f, 2.96f));
				break;
			case "Door":
				// The leaf is the joint: its pivot at the hinge side of the opening
				GameObject leaf = Go ("Door leaf", go.transform);
				leaf.tag = "Door";
				leaf.layer = BuildingsLayer;
				// The leaf sits 0.75 m left at the opening's edge, and its box is centered 0.75 m
				// back to the right. The leaf therefore spans the 1.5 m opening and turns about
				// its left end.
				leaf.transform.localPosition = new Vector3 (-0.75f, 0, 0);
				Box (leaf, new Vector3 (0.75f, 1.25f, 0), new Vector3 (1.5f, 2.5f, 0.1f));
				go.AddComponent<Door> ().joint = leaf.transform;
				break;
			case "Bonfire":
				go.tag = "Bonfire";
				// The sphere keeps its default radius and only has its center raised 0.25 m.
				Collider<SphereCollider> (go, new Vector3 (0, 0.25f, 0));
				Bonfire bonfire = go.AddComponent<Bonfire> ();
				bonfire.fireLight = Go ("Light", go.transform, typeof (Light)).GetComponent<Light> ();
				// The light starts at the bonfire's full intensity, with the flame, smoke and
				// sparks as separate child systems.
				bonfire.fireLight.intensity = bonfire.maxLightIntensity;
				bonfire.flame = Go ("Flame", go.transform, typeof (ParticleSystem)).GetComponent<ParticleSystem> ();
				bonfire.smoke = Go ("Smoke", go.transform, typeof (ParticleSystem)).GetComponent<ParticleSystem> ();
				bonfire.sparks = Go ("Sparks", go.transform, typeof (ParticleSystem)).GetComponent<ParticleSystem> ();
				break;
			case "Garden":
				go.tag = "Garden";
				// The garden is a 1.9 m square slab, 0.2 m thick and resting on the pivot.
				Box (go, new Vector3 (0, 0.1f, 0), new Vector3 (1.9f, 0.2f, 1.9f));
				break;
			}
			return go;
		}

		static GameObject Tree () {
			GameObject go = Go ("Tree", null, typeof (MeshRenderer));
			go.tag = "Tree";
			go.layer = TreesLayer;
			// Centered 3 m up with a height of 6, the capsule runs from the ground to 6 m.
			CapsuleCollider c = Collider<CapsuleCollider> (go, new Vector3 (0, 3, 0));
			c.radius = 0.4f;
			c.height = 6;
			return go;
		}

		static GameObject FarTree () {
			GameObject go = Go ("Far tree", null, typeof (MeshFilter), typeof (MeshRenderer));
			// The far tree's mesh holds two vertices, its base and a point 6 m up.
			go.GetComponent<MeshFilter> ().mesh = new Mesh { name = "far tree", vertices = new[] { Vector3.zero, new Vector3 (0, 6, 0) } };
			return go;
		}

		static GameObject Stone () {
			GameObject go = Go ("Stone", null, typeof (MeshRenderer));
			go.tag = "Stone";
			go.layer = StonesLayer;
			// A sphere of radius 0.8 centered 0.4 m up, so it reaches 0.4 m below the pivot and
			// 1.2 m above it.
			Collider<SphereCollider> (go, new Vector3 (0, 0.4f, 0)).radius = 0.8f;
			return go;
		}

		static GameObject Arrow () {
			GameObject go = Go ("Arrow", null, typeof (Rigidbody), typeof (Arrow));
			// The arrow's body is kinematic, and it lists the layers it stops on; the enemy layer
			// is also passed on its own.
			go.GetComponent<Rigidbody> ().isKinematic = true;
			Arrow arrow = go.GetComponent<Arrow> ();
			arrow.lifeTime = 5;
			arrow.damage = 45;
			arrow.enemyLayer = EnemiesLayer;
			arrow.collisionLayers = new[] { TerrainLayer, EnemiesLayer, TreesLayer, StonesLayer, BuildingsLayer };
			// Only the model is on the player layer; the arrow root keeps its default layer.
			Go ("Model", go.transform, typeof (MeshRenderer)).layer = PlayerLayer;
			return go;
		}

		// One animal kind: wolves, bears, deinonychuses and T-rexes are aggressive, sheep and goats afraid, boars defend
		static GameObject AnimalPrefab (AnimalType type) {
			// Each animal's tag and container name are its type name.
			GameObject go = Go (type.ToString (), null, typeof (Rigidbody), typeof (Animator), typeof (NavMeshAgent), typeof (ThirdPersonCharacter), typeof (Animal));
			go.tag = type.ToString ();
			go.layer = EnemiesLayer;
			// Gravity is off on the body, and a NavMeshAgent drives the movement.
			go.GetComponent<Rigidbody> ().useGravity = false;
			CapsuleCollider capsule = Collider<CapsuleCollider> (go, new Vector3 (0, 0.8f, 0));
			capsule.radius = 0.5f;
			capsule.height = 1.6f;
			Animator animator = go.GetComponent<Animator> ();
			// The Hitting state calls HitTarget at 0.3 and then EndHitting at 0.6.
			animator.events.Add (new AnimationEvent { stateName = "Hitting", functionName = "HitTarget", time = 0.3f });
			animator.events.Add (new AnimationEvent { stateName = "Hitting", functionName = "EndHitting", time = 0.6f });
			// Bear, TRex and Triceratops count as big: 300 health, 25 damage, 5 meat and a 1.5 m
			// stopping distance, against 100, 10, 2 and 1.2 m for the others.
			bool big = type == AnimalType.Bear || type == AnimalType.TRex || type == AnimalType.Triceratops;
			NavMeshAgent agent = go.GetComponent<NavMeshAgent> ();
			agent.speed = type == AnimalType.Sheep || type == AnimalType.Goat ? 3 : 4;
			agent.stoppingDistance = big ? 1.5f : 1.2f;
			Animal animal = go.GetComponent<Animal> ();
			// The three flag lists don't overlap, so each of the eight types gets exactly one. For
			// example, a Triceratops is big and defends, while a Goat is small, afraid and moves
			// at 3 instead of 4.
			animal.aggressive = type == AnimalType.Wolf || type == AnimalType.Bear || type == AnimalType.Deinonychus || type == AnimalType.TRex;
			animal.afraid = type == AnimalType.Sheep || type == AnimalType.Goat;
			animal.defend = type == AnimalType.Boar || type == AnimalType.Triceratops;
			animal.maxHealth = big ? 300 : 100;
			animal.damage = big ? 25 : 10;
			animal.aggressionDistance = 8;
			animal.leaveDistance = 20;
			animal.walkRadius = 5;
			animal.meatCount = big ? 5 : 2;
			animal.containerLayer = ContainerLayer;
			animal.containerName = type.ToString ();
			animal.skin = Go ("Skin", go.transform, typeof (SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer> ();
			return go;
		}

		/// <summary>
		/// The model is a hidden child of the hand. The sprite comes from the same Inventory/Pics
		/// folder as Items.SpriteOfItem, and the animation names join the type with Attack or
		/// TakeOut, as in AxeAttack.
		/// </summary>
		static Weapon MakeWeapon (Weapon.WeaponType type, Transform hand, float damage, float woodDamage, float stoneDamage, float distance, float delay) {
			Weapon w = new Weapon ();
			w.type = type;
			w.model = Go (type.ToString () + " model", hand, typeof (MeshRenderer));
			w.model.SetActive (false);
			w.damage = damage;
			w.woodDamage = woodDamage;
			w.stoneDamage = stoneDamage;
			w.distance = distance;
			w.delay = delay;
			w.sprite = Resources.Load<Sprite> ("Inventory/Pics/" + type.ToString ());
			w.attackAnimationName = type.ToString () + "Attack";
			w.takeOutAnimationName = type.ToString () + "TakeOut";
			return w;
		}

		/*
		 * Scenes
		 */
		static void MainMenuScene () {
			// The menu camera stands 1 m up and 10 m back from the origin.
			GameObject camera = Go ("Main Camera", null, typeof (Camera));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3 (0, 1, -10);

			Transform canvas = Go ("Canvas", null, typeof (Canvas)).transform;
			MainMenu menu = Go ("MainMenu", null, typeof (MainMenu)).GetComponent<MainMenu> ();
			menu.mainLayer = Panel ("Main", canvas);
			Transform main = menu.mainLayer.transform;
			// Button names are what Host's click command finds, while the labels only show on
			// screen.
			menu.newGameButton = Btn (main, "NewGame", "New game", menu.OnNewGameButton).gameObject;
			menu.continueButton = Btn (main, "Continue", "Continue", menu.OnContinueButton).gameObject;
			menu.soundButtonOn = Btn (main, "SoundOn", "Sound: on", menu.OnSoundOnButton).gameObject;
			menu.soundButtonOff = Btn (main, "SoundOff", "Sound: off", menu.OnSoundOffButton).gameObject;
			menu.musicButtonOn = Btn (main, "MusicOn", "Music: on", menu.OnMusicOnButton).gameObject;
			menu.musicButtonOff = Btn (main, "MusicOff", "Music: off", menu.OnMusicOffButton).gameObject;
			Btn (main, "MoreApps", "More apps", menu.OnMoreAppsButton);
			Btn (main, "ReviewApp", "Rate", menu.OnReviewAppButton);
			Btn (main, "NoAds", "No ads", menu.OnNoAdsButton);

			menu.savesLayer = Panel ("Saves", canvas);
			// Three save slots, with each button's label Text kept for the menu's dates.
			menu.saveDates = new Text[3];
			for (int i = 0; i < 3; ++i) {
				// Copied on each pass because the for variable is shared between lambdas; without
				// the copy, every slot button would load slot 3.
				int slot = i;
				menu.saveDates[i] = Btn (menu.savesLayer.transform, "Slot" + i, "", () => menu.OnLoadGame (slot)).transform.GetChild (0).GetComponent<Text> ();
			}
			Btn (menu.savesLayer.transform, "Back", "Back", menu.OnEscapeButton);

			Go ("BordLeft", null, typeof (bord)).GetComponent<bord> ().type = 1;
			Go ("BordRight", null, typeof (bord)).GetComponent<bord> ().type = 2;

			Canvas bannerCanvas = Go ("BannerCanvas", null, typeof (Canvas)).GetComponent<Canvas> ();
			// The banner canvas starts disabled, so Host treats its button as hidden until the
			// canvas is enabled.
			bannerCanvas.enabled = false;
			Button banner = Btn (bannerCanvas.transform, "Banner", "Banner");
			gBanner g = banner.gameObject.AddComponent<gBanner> ();
			g.showOnStart = true;
			g.uiBannerImg = banner.GetComponent<Image> ();
			g.bannerServerURL = BannerServer;
			banner.onClick.AddListener (g.BtnBanner);
		}

		static void LoadingScene () {
			Transform canvas = Go ("Canvas", null, typeof (Canvas)).transform;
			Loading loading = Go ("Loading", null, typeof (Loading)).GetComponent<Loading> ();
			loading.loadingBar = Bar (canvas, "LoadingBar");
			loading.loadingBar.fillAmount = 0;
			loading.loadingLabel = Label (canvas, "LoadingLabel", "");
		}

		// Trees, stones, bushes, crystals and animal points over the island, the player, the HUD and every screen of Game
		static void GameScene () {
			Game game = Go ("Game", null, typeof (Game)).GetComponent<Game> ();
			// One day lasts 600 s.
			Go ("Level", null, typeof (Level)).GetComponent<Level> ().dayLength = 600;
			Quests quests = Go ("Quests", null, typeof (Quests)).GetComponent<Quests> ();

			GameObject terrain = Go ("Terrain");
			terrain.layer = TerrainLayer;
			// The box is 1 m thick and centered at 33.5, so its top is at 34, the height used for
			// trees, stones, bushes and animal points.
			terrain.transform.position = new Vector3 (50, 33.5f, 50);
			Box (terrain, Vector3.zero, new Vector3 (100, 1, 100));

			// Location: 4 x 4 groups of 2 x 2 chunks of 12.5 m over the 100 m island
			GameObject location = Go ("Location");
			LocationController lc = location.AddComponent<LocationController> ();
			lc.xCount = 8;
			lc.zCount = 8;
			lc.chunkSize = 12.5f;
			lc.treePrefab = Engine.Prefab (null, Tree);
			lc.treeFarPrefab = Engine.Prefab (null, FarTree);
			lc.stonePrefab = Engine.Prefab (null, Stone);
			lc.bushPrefab = Engine.Prefab (null, () => Go ("Bush", null, typeof (MeshRenderer)));
			lc.treesParent = Go ("Trees").transform;
			lc.stonesParent = Go ("Stones").transform;
			lc.bushesParent = Go ("Bushes").transform;
			int id = 0;
			// x and z each take the eight values 6, 18.5, … 93.5. That gives 64 cells, each with
			// two trees, a stone and a bush at fixed offsets, and tree names Tree_0 to Tree_127.
			for (float x = 6; x < 100; x += 12.5f) {
				for (float z = 6; z < 100; z += 12.5f) {
					Go ("Tree_" + id++, lc.treesParent).transform.position = new Vector3 (x, 34, z);
					Go ("Tree_" + id++, lc.treesParent).transform.position = new Vector3 (x + 5, 34, z + 3);
					Go ("Stone", lc.stonesParent).transform.position = new Vector3 (x + 3, 34, z + 8);
					Go ("Bush", lc.bushesParent).transform.position = new Vector3 (x + 8, 34, z + 2);
				}
			}

			lc.animalsScript = Go ("Animal points", null, typeof (Animals)).GetComponent<Animals> ();
			lc.animalController = Go ("Animal controller", null, typeof (AnimalController)).GetComponent<AnimalController> ();
			Animals points = lc.animalsScript;
			AnimalController ac = lc.animalController;
			// Each tuple joins an animal point set and its spawn data with a type and its point
			// positions; every type has one point here.
			var groups = new (Animals.AnimalPoints, AnimalController.AnimalData, AnimalType, Vector3[])[] {
				(points.goats, ac.goatsData, AnimalType.Goat, new[] { new Vector3 (40, 34, 80) }),
				(points.sheep, ac.sheepsData, AnimalType.Sheep, new[] { new Vector3 (70, 34, 55) }),
				(points.boars, ac.boarsData, AnimalType.Boar, new[] { new Vector3 (30, 34, 30) }),
				(points.bears, ac.bearsData, AnimalType.Bear, new[] { new Vector3 (90, 34, 10) }),
				(points.wolfs, ac.wolfsData, AnimalType.Wolf, new[] { new Vector3 (55, 34, 70) }),
				(points.deinonychuses, ac.deinonychusesData, AnimalType.Deinonychus, new[] { new Vector3 (10, 34, 90) }),
				(points.trexes, ac.trexesData, AnimalType.TRex, new[] { new Vector3 (90, 34, 90) }),
				(points.triceratopses, ac.triceratopsesData, AnimalType.Triceratops, new[] { new Vector3 (10, 34, 10) }),
			};
			int animalId = 0;
			foreach (var g in groups) {
				g.Item1.type = g.Item3;
				g.Item1.parentOfPoints = Go (g.Item3.ToString () + " points").transform;
				// Point names are numbered across all groups, so they run from Animal_0 to
				// Animal_7.
				foreach (Vector3 p in g.Item4) Go ("Animal_" + animalId++, g.Item1.parentOfPoints).transform.position = p;
				// Copied into a local so each prefab builder makes its own animal type.
				AnimalType type = g.Item3;
				g.Item2.prefab = Engine.Prefab (null, () => AnimalPrefab (type));
			}

			GameObject[] crystals = new GameObject[3];
			for (int i = 0; i < crystals.Length; ++i) {
				GameObject crystal = Go ("Crystal" + i, null, typeof (Thing));
				crystal.tag = "Crystal";
				// The crystals stand at x 20, 50 and 80, half a metre above the ground, each with
				// a trigger sphere.
				crystal.transform.position = new Vector3 (20 + 30 * i, 34.5f, 45);
				crystal.GetComponent<Thing> ().model = Go ("Model", crystal.transform, typeof (MeshRenderer));
				SphereCollider trigger = Collider<SphereCollider> (crystal, Vector3.zero);
				trigger.isTrigger = true;
				crystals[i] = crystal;
			}
			// The quest goal is taken from the crystal array, so adding a crystal raises it too.
			quests.crystalMaxCount = crystals.Length;

			// Player
			GameObject playerGo = Go ("Player", null, typeof (Rigidbody), typeof (Animator), typeof (Inventory), typeof (FirstPersonController), typeof (PlayerController));
			playerGo.layer = PlayerLayer;
			// The player starts 1 m above the terrain top at the island's middle, with a kinematic
			// body.
			playerGo.transform.position = new Vector3 (50, 35, 50);
			playerGo.GetComponent<Rigidbody> ().isKinematic = true;
			CapsuleCollider body = Collider<CapsuleCollider> (playerGo, Vector3.zero);
			body.radius = 0.4f;
			PlayerController player = playerGo.GetComponent<PlayerController> ();
			player.inventory = playerGo.GetComponent<Inventory> ();
			player.maxHealth = 100;
			player.anim = playerGo.GetComponent<Animator> ();
			GameObject cameraGo = Go ("Main Camera", playerGo.transform, typeof (Camera));
			cameraGo.tag = "MainCamera";
			cameraGo.transform.localPosition = new Vector3 (0, 0.7f, 0);
			// The camera is 0.7 m above the player's pivot and turned 20° about its x axis.
			cameraGo.transform.localRotation = Quaternion.Euler (20, 0, 0);
			player.sphereForCast = Collider<SphereCollider> (Go ("Cast sphere", cameraGo.transform), Vector3.zero);
			player.sphereForCast.radius = 0.3f;
			player.sphereForCast.enabled = false;
			Transform hand = Go ("Hand", cameraGo.transform).transform;
			hand.localPosition = new Vector3 (0.3f, -0.3f, 0.5f);
			// The arguments are damage, wood damage, stone damage, distance and delay. The axe
			// does 350 to trees and 80 to stones, the hammer the reverse, and the spear reaches 3
			// m.
			player.dagger = MakeWeapon (Weapon.WeaponType.Dagger, hand, 20, 100, 60, 2, 0.5f);
			player.hammer = MakeWeapon (Weapon.WeaponType.Hammer, hand, 25, 80, 350, 2, 0.8f);
			player.axe = MakeWeapon (Weapon.WeaponType.Axe, hand, 30, 350, 80, 2, 0.8f);
			player.spear = MakeWeapon (Weapon.WeaponType.Spear, hand, 40, 60, 60, 3, 0.8f);
			// The bow deals no hit damage itself; its damage comes from the arrow, 45.
			player.bow = MakeWeapon (Weapon.WeaponType.Bow, hand, 0, 0, 0, 2, 1.2f);
			foreach (Weapon.WeaponType type in Enum.GetValues (typeof (Weapon.WeaponType))) {
				// Each attack state fires its event at 0.25: BowShot for the bow and HitTarget for
				// every other weapon.
				player.anim.events.Add (new AnimationEvent { stateName = type.ToString () + "Attack", functionName = type == Weapon.WeaponType.Bow ? "BowShot" : "HitTarget", time = 0.25f });
			}
			player.arrowPref = Engine.Prefab (null, Arrow);
			player.arrowVelocity = 30;
			player.arrowPos = Go ("Arrow position", cameraGo.transform).transform;
			player.arrowPos.localPosition = new Vector3 (0, 0, 0.6f);
			player.enemiesLayer = EnemiesLayer;
			player.treesLayer = TreesLayer;
			player.stonesLayer = StonesLayer;
			player.containerLayer = ContainerLayer;
			player.funcBuildingsLayer = BuildingsLayer;
			// The torch is a child of the hand with its light and flame, and it starts hidden.
			player.torch = Go ("Torch", hand, typeof (Light), typeof (ParticleSystem), typeof (Torch));
			player.torchScript = player.torch.GetComponent<Torch> ();
			player.torchScript.light = player.torch.GetComponent<Light> ();
			player.torchScript.flame = player.torch.GetComponent<ParticleSystem> ();
			player.torchScript.flameRate = 10;
			player.torch.SetActive (false);

			Building building = Go ("Building", null, typeof (Building)).GetComponent<Building> ();
			building.cam = cameraGo.GetComponent<Camera> ();
			building.terrainLayer = TerrainLayer;
			building.buildingsLayer = BuildingsLayer;

			// Screens
			Transform canvas = Go ("Canvas", null, typeof (Canvas)).transform;
			// The HUD starts hidden like the other screens, and only the start panel is shown at
			// first.
			game.gameGUI = Panel ("GameGUI", canvas, false);
			Transform hud = game.gameGUI.transform;
			game.healthBar = Bar (hud, "HealthBar");
			game.healthBarHighlight = Panel ("HealthLow", hud, false);
			// Each status bar's tween acts on the bar's own image.
			game.healthBarTweener = Tween (game.healthBar.gameObject, UITween.Type.alpha, game.healthBar);
			game.satietyBar = Bar (hud, "SatietyBar");
			game.satietyBarHighlight = Panel ("SatietyLow", hud, false);
			game.satietyBarTweener = Tween (game.satietyBar.gameObject, UITween.Type.alpha, game.satietyBar);
			game.redRect = Ui ("RedRect", hud, typeof (Image)).GetComponent<Image> ();
			// The red overlay starts fully transparent.
			game.redRect.color = new Color (1, 1, 1, 0);
			game.oxygenBarGO = Panel ("Oxygen", hud, false);
			game.oxygenBar = Bar (game.oxygenBarGO.transform, "OxygenBar");
			// The crystal label starts at zero out of the crystal count, "0/3".
			game.crystalCount = Label (hud, "Crystals", "0/" + crystals.Length);
			game.enemyBar = Panel ("EnemyBar", hud, false);
			game.enemyBarProgress = Bar (game.enemyBar.transform, "EnemyHealth");
			game.enemyBarLabel = Label (game.enemyBar.transform, "EnemyName", "");
			game.treeBar = Panel ("TreeBar", hud, false);
			game.treeBarProgress = Bar (game.treeBar.transform, "TreeProgress");
			game.treeBarLabel = Label (game.treeBar.transform, "TreeName", "");
			game.stoneBar = Panel ("StoneBar", hud, false);
			game.stoneBarProgress = Bar (game.stoneBar.transform, "StoneProgress");
			game.containerBar = Panel ("ContainerBar", hud, false);
			game.containerBarLabel = Label (game.containerBar.transform, "ContainerName", "");
			game.funcBuildingsBar = Panel ("BuildingBar", hud, false);
			game.funcBuildingsBarProgress = Bar (game.funcBuildingsBar.transform, "BuildingProgress");
			game.funcBuildingsBarLabel = Label (game.funcBuildingsBar.transform, "BuildingName", "");

			game.joystick = Ui ("Joystick", hud, typeof (EasyJoystick)).GetComponent<EasyJoystick> ();
			game.attackButton = Btn (hud, "Attack", "Attack");
			game.attackButtonTrigger = game.attackButton.gameObject.AddComponent<EventTrigger> ();
			game.attackButtonSprite = Ui ("AttackIcon", game.attackButton.transform, typeof (Image)).GetComponent<Image> ();
			game.actionButton = Btn (hud, "Action", "Action");
			game.actionButtonSprite = game.actionButton.GetComponent<Image> ();
			// The action, cancel and destroy buttons start hidden.
			game.actionButton.gameObject.SetActive (false);
			game.buildingCancelButton = Btn (hud, "CancelBuilding", "Cancel building", game.OnCancelBuildingButton);
			game.buildingCancelButton.gameObject.SetActive (false);
			game.destroingButton = Btn (hud, "Destroy", "Destroy");
			game.destroingButton.gameObject.SetActive (false);
			game.jumpButton = Btn (hud, "Jump", "Jump");
			game.healthButton = Btn (hud, "HealthAd", "Health for an ad");
			game.satietyButton = Btn (hud, "SatietyAd", "Satiety for an ad");
			Btn (hud, "BonusPack", "Bonus pack for an ad", player.OnBonusPackButton);
			game.mapButton = Btn (hud, "Map", "Map", game.OnShowMapButton);
			Tween (game.mapButton.gameObject, UITween.Type.size, game.mapButton.GetComponent<Image> ());
			game.bagButton = Btn (hud, "Bag", "Bag", game.OnOpenBagButton);
			Tween (game.bagButton.gameObject, UITween.Type.size, game.bagButton.GetComponent<Image> ());
			game.weaponButton = Btn (hud, "Weapon", "Weapon");
			game.weaponButtonSprite = game.weaponButton.GetComponent<Image> ();
			game.torchButton = Btn (hud, "TorchButton", "Torch");
			Tween (game.torchButton.gameObject, UITween.Type.size, game.torchButton.GetComponent<Image> ());
			game.torchButtonFilling = Bar (game.torchButton.transform, "TorchLeft");
			Btn (hud, "Pause", "Pause", game.Pause);

			game.pauseGUI = Panel ("PauseGUI", canvas, false);
			Btn (game.pauseGUI.transform, "Play", "Play", game.Play);
			Btn (game.pauseGUI.transform, "Restart", "Restart", game.Restart);
			Btn (game.pauseGUI.transform, "Menu", "Menu", game.LoadMenu);
			Btn (game.pauseGUI.transform, "Saves", "Save game", game.OnOpenSavesButton);

			game.loseGUI = Panel ("LoseGUI", canvas, false);
			Label (game.loseGUI.transform, "LoseLabel", "You died");
			Btn (game.loseGUI.transform, "Restart", "Restart", game.Restart);
			Btn (game.loseGUI.transform, "Menu", "Menu", game.LoadMenu);

			game.actionGUI = Panel ("ActionGUI", canvas, false);
			game.mapGUI = Panel ("MapGUI", canvas, false);
			Label (game.mapGUI.transform, "MapLabel", "Map of the island");
			Btn (game.mapGUI.transform, "CloseMap", "Close", game.OnCloseMapButton);
			game.buildingGUI = Panel ("BuildingGUI", canvas, false);

			game.bagGUI = Panel ("BagGUI", canvas, false);
			Transform bag = game.bagGUI.transform;
			// InventoryUI sits on the canvas outside the bag panel, so its Update keeps running
			// while the bag is hidden and can close the panels.
			game.inventoryUI = Go ("InventoryUI", canvas, typeof (InventoryUI)).GetComponent<InventoryUI> ();
			game.inventoryUI.itemsParent = Ui ("Items", bag).transform;
			// All three bag panels start hidden, and InventoryUI.Update shows the craft panel once
			// the bag opens.
			game.craftUI = Panel ("CraftPanel", bag, false);
			game.containerUI = Panel ("ContainerPanel", bag, false);
			game.bonfireUI = Panel ("BonfirePanel", bag, false);
			// The craft bar is hidden until a recipe starts, and its fill is the CraftProgress
			// image.
			game.inventoryUI.craftBar = Panel ("CraftBar", bag, false);
			game.inventoryUI.craftBarProgress = Bar (game.inventoryUI.craftBar.transform, "CraftProgress");
			Btn (bag, "CloseBag", "Close", game.OnCloseBagButton);

			game.savesGUI = Panel ("SavesGUI", canvas, false);
			game.saveDates = new Text[3];
			for (int i = 0; i < 3; ++i) {
				int slot = i;
				// The slot index is copied on each pass, as in the menu, so each button saves to
				// its own slot.
				game.saveDates[i] = Btn (game.savesGUI.transform, "Save" + i, "", () => game.OnSaveButton (slot)).transform.GetChild (0).GetComponent<Text> ();
			}
			Btn (game.savesGUI.transform, "CloseSaves", "Close", game.OnCloseSavesButton);

			// The only panel made active at first; its Start button calls game.Play and then hides
			// the panel.
			GameObject startPanel = Panel ("StartPanel", canvas);
			Label (startPanel.transform, "Hint", "Survive on the island");
			Btn (startPanel.transform, "Start", "Start", () => {
				game.Play ();
				startPanel.SetActive (false);
			});
		}
	}
}
