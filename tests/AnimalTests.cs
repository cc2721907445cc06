/*
 * Plays new games through the base class's commands and checks animal behaviour. It covers which
 * kinds appear, wandering near the spawn point, chasing and biting the player, fleeing, hiding in
 * far chunks and staying dead. It also covers a defender that leaves the player alone until hit,
 * and hunting with bow and dagger until the corpse's meat reaches the inventory.
 */
using System.Linq;
using Survival;
using UnityEngine;
using Xunit;

namespace Tests {
	public class AnimalTests : GameTest {
		/// <summary>
		/// Gives the first live object whose Animal is tagged with the kind, or null when none
		/// exists, which the goat check relies on.
		/// </summary>
		static Animal Get (string kind) { return Engine.Objects.Select (g => g.GetComponent<Animal> ()).FirstOrDefault (a => a != null && a.tag == kind); }

		// The player turns to face the animal
		static void Face (Animal animal) {
			Vector3 d = animal.transform.position - Player.transform.position;
			// Atan2 of the x and z offsets gives the yaw from +z towards +x, so an animal at
			// offset (1, 0, 1) gives 45. The invariant culture keeps a dot as the decimal mark in
			// the command.
			Run ("turn " + (Mathf.Atan2 (d.x, d.z) * Mathf.Rad2Deg).ToString (System.Globalization.CultureInfo.InvariantCulture));
		}

		[Fact]
		public void AnimalsAppearWanderChaseFleeHideAndStayDead () {
			NewGame ();
			Run ("wait 0.1");
			Animal wolf = Get ("Wolf"), sheep = Get ("Sheep");
			Assert.NotNull (wolf);
			Assert.NotNull (sheep);
			Assert.Null (Get ("Goat"));
			// Positions are compared through ToString, so the check holds to that string's
			// rounding rather than to exact floats.
			Assert.Equal (new Vector3 (55, 34, 70).ToString (), wolf.transform.position.ToString ());
			Run ("wait 12");
			Assert.NotEqual (new Vector3 (55, 34, 70).ToString (), wolf.transform.position.ToString ());
			Assert.InRange (Vector3.Distance (wolf.transform.position, new Vector3 (55, 34, 70)), 0.01f, 5.5f);

			// Approached, the wolf chases and bites, the sheep flees
			Run ("goto 55 35 64", "wait 4");
			Assert.InRange (Vector3.Distance (wolf.transform.position, Player.transform.position), 0, 2.5f);
			Assert.True (Player.Health < Player.maxHealth);
			Vector3 sheepAt = sheep.transform.position;
			Run ("goto " + (sheepAt.x + 3) + " 35 " + sheepAt.z, "wait 1");
			Assert.True (Vector3.Distance (sheep.transform.position, Player.transform.position) > 4);
			// A deinonychus that stops in front of a standing player bites too
			Player.Health = Player.maxHealth;
			Run ("goto 10 35 83.97", "wait 10");
			Assert.True (Player.Health < Player.maxHealth);

			// Far chunks hide their animals; back near they come back
			Run ("goto 10 35 90", "wait 0.1");
			Assert.True (wolf.isHidden);
			Assert.False (wolf.skin.enabled);
			Run ("goto 50 35 50", "wait 0.1");
			Assert.False (wolf.isHidden);
			Assert.True (wolf.skin.enabled);

			wolf.GetHit (1000);
			// Hiding and showing the chunk again must leave the dead wolf dead and add no second
			// Wolf object.
			Run ("goto 10 35 90", "wait 0.1", "goto 50 35 50", "wait 0.1");
			Assert.True (wolf.IsDead);
			Assert.Single (Engine.Objects, g => g.tag == "Wolf");
		}

		[Fact]
		public void ADefenderChasesWhenHitAndLeavesBeyondItsDistance () {
			NewGame ();
			GameObject prefab = LocationController.Instance.animalController.boarsData.prefab;
			Animal boar = ((GameObject)Object.Instantiate (prefab, new Vector3 (50, 34, 44), Quaternion.identity)).GetComponent<Animal> ();
			Run ("wait 2");
			Assert.Equal (Player.maxHealth, Player.Health);
			Assert.InRange (Vector3.Distance (boar.transform.position, new Vector3 (50, 34, 44)), 0, 5.5f);
			boar.GetHit (10);
			Run ("wait 4");
			// Starting from 100, the boar has taken only the one hit of 10 while it chased and
			// bit.
			Assert.Equal (90, boar.Health);
			Assert.InRange (Vector3.Distance (boar.transform.position, Player.transform.position), 0, 2.5f);
			Assert.True (Player.Health < Player.maxHealth);
			// z 90 is 46 units from where the boar stood, beyond the distance it chases, so after
			// three seconds it is over 20 away.
			Run ("goto 50 35 90", "wait 3");
			Assert.True (Vector3.Distance (boar.transform.position, Player.transform.position) > 20);
		}

		[Fact]
		public void HuntingWithBowAndDaggerThenTakingTheMeat () {
			NewGame ();
			Player.inventory.AddIndividualItem (Items.ItemType.Bow);
			Run ("wait 0.1", "goto 55 35 64", "wait 4");
			Animal wolf = Get ("Wolf");
			Player.Health = Player.maxHealth;
			Run ("click Bag", "click Bow", "click CloseBag");
			Face (wolf);
			Run ("press Attack", "wait 0.1");
			Arrow arrow = Player.arrowPos.GetComponentInChildren<Arrow> ();
			Assert.NotNull (arrow);
			Run ("release Attack", "wait 0.3");
			Assert.True (arrow == null);
			// An arrow hit of 45 with up to 20% spread leaves 46 to 64 health out of 100.
			Assert.InRange (wolf.Health, 100 - 45 * 1.2f, 100 - 45 * 0.8f);
			Assert.Contains ("Wolf", Screen);
			Assert.Contains ("EnemyHealth: 0.", Screen);

			Run ("click Bag", "click Dagger", "click CloseBag");
			Face (wolf);
			Run ("press Attack", "wait 2.5", "release Attack");
			Assert.True (wolf.IsDead);
			Container container = wolf.GetComponent<Container> ();
			Assert.Equal (2, container.dictionary[Items.ItemType.Meat]);
			Run ("wait 0.1");
			Assert.Contains ("[Action]", Screen);
			Run ("click Action");
			Assert.Equal (Game.GameState.Bag, Game.Instance.state);
			Assert.Contains ("[Take Meat] Meat 2", Screen);
			Run ("click Take Meat");
			Assert.Equal (2, Player.inventory.GetPluralItemCount (Items.ItemType.Meat));
			Assert.Empty (container.dictionary);
		}
	}
}
