/*
 * Runs the player in a survival game, and every stat change is pushed straight to HUD elements
 * held by Game.Instance. Health, satiety and oxygen are properties whose setters clamp the value,
 * set the hungry, hypoxic or dead flags, and redraw the bars. Update handles the attack cooldown,
 * building confirmation, oxygen under water and a roughly once-per-second stat tick, and it calls
 * Lose after a death delay. FixedUpdate casts forward to choose which target panel and action
 * buttons to show, and it remembers the container or building that the button handlers later act
 * on. Attacks only start an animation; the damage and gathering happen in the HitTarget and
 * BowShot animation events.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;
using static Survival.Items;
using UnityEngine.EventSystems;

namespace Survival
{
	public class PlayerController : MonoBehaviour, HitableObject
	{
		/// <summary>
		/// Set in Awake, so the most recently awakened controller is the one other code reaches.
		/// </summary>
		public static PlayerController Instance;
		public Animator anim;
		#region Stats
		public float maxHealth;
		float _health;
		/// <summary>
		/// The setter computes deltaHealth from the raw value before clamping and calls Death
		/// whenever the incoming value is 0 or below. Damage raises the red overlay by five times
		/// the lost fraction. Example: maxHealth 100 and health 50 set to 40 gives delta -10, so
		/// alpha rises by 0.5; it is clamped between max(0, 0.5 - 0.4) = 0.1 and 1.
		/// </summary>
		public float Health
		{
			get
			{
				return _health;
			}
			set
			{
				float deltaHealth = value - _health;
				if (value <= 0)
				{
					Death();
				}
				_health = Mathf.Clamp(value, 0, maxHealth);
				relativeHealth = _health / maxHealth;
				Game.Instance.healthBar.fillAmount = relativeHealth;
				Game.Instance.healthBarHighlight.SetActive(relativeHealth < 0.3f);
				Game.Instance.healthBarTweener.Enabled = relativeHealth < 0.3f;
				if (deltaHealth < 0)
				{
					redRectAlpha = Mathf.Clamp(redRectAlpha - deltaHealth / maxHealth * 5, Mathf.Max(0, 0.5f - relativeHealth), 1);
					Game.Instance.redRect.color = new Color(1, 1, 1, redRectAlpha);
				}
			}
		}
		/// <summary>
		/// Alpha of the red damage overlay. UpdateRedRect fades it down but never below a floor
		/// that grows as health falls.
		/// </summary>
		float redRectAlpha;
		/// <summary>
		/// Health as a 0 to 1 fraction, cached for the overlay floor in UpdateRedRect.
		/// </summary>
		float relativeHealth;

		float _satiety;
		/// <summary>
		/// Kept in 0 to 1. Reaching 0 sets isHungry, which makes each stat tick in Update cost
		/// health. Below 0.35 the bar highlight and tween switch on.
		/// </summary>
		public float Satiety
		{
			get
			{
				return _satiety;
			}
			set
			{
				if (value <= 0)
				{
					isHungry = true;
				}
				else
				{
					isHungry = false;
				}
				_satiety = Mathf.Clamp01(value);
				Game.Instance.satietyBar.fillAmount = _satiety;
				Game.Instance.satietyBarHighlight.SetActive(_satiety < 0.35f);
				Game.Instance.satietyBarTweener.Enabled = _satiety < 0.35f;
			}
		}

		public SphereCollider sphereForCast;

		float _oxygen;
		/// <summary>
		/// Kept in 0 to 20. Update drains it by one per second under water, so a full tank lasts 20
		/// seconds. The bar only appears once oxygen falls below 19.9 and hides again when it is
		/// nearly full.
		/// </summary>
		public float Oxygen
		{
			get
			{
				return _oxygen;
			}
			set
			{
				if (value <= 0)
				{
					isHypoxic = true;
				}
				else
				{
					isHypoxic = false;
				}
				_oxygen = Mathf.Clamp(value, 0, 20);
				if (_oxygen < 19.9f)
				{
					if (!Game.Instance.oxygenBarGO.activeSelf)
					{
						Game.Instance.oxygenBarGO.SetActive(true);
					}
				}
				else
				{
					if (Game.Instance.oxygenBarGO.activeSelf)
					{
						Game.Instance.oxygenBarGO.SetActive(false);
					}
				}
				float k = _oxygen / 20;
				Game.Instance.oxygenBar.fillAmount = k;
			}
		}
		#endregion

		#region combat
		public Weapon dagger;
		public Weapon hammer;
		public Weapon axe;
		public Weapon spear;
		public Weapon bow;

		/// <summary>
		/// The weapon in hand and the inventory item it came from. The item's ui.used flag is set
		/// while the weapon is selected.
		/// </summary>
		Weapon currentWeapon;
		InventoryItem currentWeaponItem;

		public GameObject arrowPref;
		public float arrowVelocity;
		/// <summary>
		/// An arrow spawned by a bow Attack. It stays parented to arrowPos until BowShot releases
		/// it, and it is destroyed if the weapon changes first.
		/// </summary>
		Arrow currentArrow;
		public Transform arrowPos;
		#endregion

		#region ray
		/// <summary>
		/// Layer indices, not masks. Start combines them into layerMask.
		/// </summary>
		public int enemiesLayer;
		public int treesLayer;
		public int stonesLayer;
		public int containerLayer;
		public int funcBuildingsLayer;
		#endregion

		int layerMask;

		public Inventory inventory;
		public GameObject torch;
		public Torch torchScript;

		/// <summary>
		/// Pointer-down and pointer-up entries on the attack button make isAttack a "held" flag
		/// instead of a single click.
		/// </summary>
		EventTrigger.Entry attackBeginButtonEntry;
		EventTrigger.Entry attackEndButtonEntry;

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			attackBeginButtonEntry = new EventTrigger.Entry();
			attackBeginButtonEntry.eventID = EventTriggerType.PointerDown;
			attackBeginButtonEntry.callback.AddListener((eventData) => { isAttack = true; });
			Game.Instance.attackButtonTrigger.triggers.Add(attackBeginButtonEntry);
			attackEndButtonEntry = new EventTrigger.Entry();
			attackEndButtonEntry.eventID = EventTriggerType.PointerUp;
			attackEndButtonEntry.callback.AddListener((eventData) => { isAttack = false; });
			Game.Instance.attackButtonTrigger.triggers.Add(attackEndButtonEntry);
			// ActionButton receives the container, bonfire, harvest and door handlers. FixedUpdate
			// sets its Type according to what is in front of the player.
			actionButton = new ActionButton(
				Game.Instance.actionButtonSprite, 
				Game.Instance.actionButton, 
				OpenContainer, 
				inventory.ShowBonfire,
				Harvest,
				UseDoor);
			Game.Instance.destroingButton.onClick.AddListener(DestroyBuilding);
			Game.Instance.healthButton.onClick.AddListener(OnHealthButton);
			Game.Instance.satietyButton.onClick.AddListener(OnSatietyButton);
			Game.Instance.mapButton.onClick.AddListener(OnMapButton);
			Game.Instance.bagButton.onClick.AddListener(OnBagButton);
			Game.Instance.torchButton.onClick.AddListener(OnTorchButton);

			Game.Instance.weaponButton.onClick.AddListener(OnWeaponButton);

			// One bit per layer index. Example: layers 8 and 9 contribute 256 + 512 = 768.
			layerMask = (1 << enemiesLayer) + 
				(1 << treesLayer) + 
				(1 << stonesLayer) + 
				(1 << containerLayer) + 
				(1 << funcBuildingsLayer);
			// Both buttons stay hidden until TakeOutTorch or SelectWeapon first shows them.
			Game.Instance.torchButton.gameObject.SetActive(false);
			Game.Instance.weaponButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Starts negative so the first attack is allowed at once. Attack sets it to the weapon
		/// delay, and Update counts it down.
		/// </summary>
		float attackTimer = -1;
		/// <summary>
		/// Accumulates frame time. The stat tick fires once it passes 1 second and then resets to
		/// 0, so any remainder above 1 is dropped.
		/// </summary>
		float statsIncTimer;

		bool isAttack;
		bool isDead;
		bool isHungry;
		bool isHypoxic;

		/// <summary>
		/// Both are public but hidden from the Inspector, so other code sets them. They keep the
		/// enemy panel showing the bow's target for a while after nothing is in front of the
		/// player.
		/// </summary>
		[HideInInspector]
		public float bowTargetLabelTimer;
		[HideInInspector]
		public Animal bowTarget;


		void Update()
		{
			if (Game.Instance.state == Game.GameState.Game)
			{
				// While the cooldown runs, no attack starts. A held button attacks again on the
				// first frame after the timer drops below zero.
				if (attackTimer >= 0)
				{
					attackTimer -= Time.deltaTime;
				}
				else if (isAttack && !isBuilding)
				{
					Attack();
				}

				#region building
				if (isBuilding)
				{
					if (!Game.Instance.buildingCancelButton.gameObject.activeSelf)
					{
						Game.Instance.buildingCancelButton.gameObject.SetActive(true);
					}
					// Holding attack in building mode confirms placement once per press.
					// buildingButtonPressed blocks repeats until the button is released.
					if (isAttack)
					{
						if (!buildingButtonPressed)
						{
							buildingButtonPressed = true;
							Building.Instance.OK();
						}
					}
					else
					{
						if (buildingButtonPressed)
						{
							buildingButtonPressed = false;
						}
					}
				}
				else
				{
					if (Game.Instance.buildingCancelButton.gameObject.activeSelf)
					{
						Game.Instance.buildingCancelButton.gameObject.SetActive(false);
					}
				}
				#endregion

				if (!isDead)
				{
					#region check hypoxia
					// Below this height the player counts as under water. Oxygen refills at 4 per
					// second above it, so an empty tank is full again after 5 seconds.
					if (transform.position.y < 33.8f)
					{
						if (_oxygen > 0)
						{
							Oxygen -= Time.deltaTime;
						}
						Level.Instance.UnderWater = true;
					}
					else
					{
						if (_oxygen < 20)
						{
							Oxygen += 4 * Time.deltaTime;
						}
						Level.Instance.UnderWater = false;
					}
					#endregion
				}

				#region add statements
				// Each tick costs 5% of maxHealth when hungry and 10% when hypoxic, so 15% when
				// both. With neither, health regains about 0.44%, which takes roughly 225 ticks
				// from empty to full. Satiety loses 1/300 per tick.
				if (statsIncTimer > 1 && !isDead)
				{
					if (isHungry)
					{
						Health -= 0.05f * maxHealth;
					}
					if (isHypoxic)
					{
						Health -= 0.1f * maxHealth;
					}
					if (!isHungry && !isHypoxic)
					{
						Health += 0.00444444f * maxHealth;
					}
					Satiety -= 0.02f / 6; // 5 min
					statsIncTimer = 0;
				}
				else
				{
					statsIncTimer += Time.deltaTime;
				}
				#endregion

				UpdateRedRect(Time.deltaTime);

			}
			else
			{
				// Clears the held flag outside play, because a pointer-up missed during a menu
				// would otherwise leave attacks firing on return.
				if (isAttack)
				{
					isAttack = false;
				}
			}

			#region loss action
			// Death switches the state to Action. The player then waits endDelay seconds before
			// Lose runs, and only this component is destroyed, not its GameObject.
			if (Game.Instance.state == Game.GameState.Action)
			{

				if (isDead)
				{
					if (endDelay < 0)
					{
						Game.Instance.Lose();
						Object.Destroy(this);
					}
					else
					{
						endDelay -= Time.deltaTime;
					}
				}
			}
			#endregion
		}

		float endDelay = 3;

		ActionButton actionButton;
		public bool isBuilding;
		public bool buildingButtonPressed;

		/// <summary>
		/// In building mode the Building singleton takes over the physics step. Otherwise a sphere
		/// cast reaching 2 units ahead decides the HUD.
		/// </summary>
		void FixedUpdate()
		{
			if (Game.Instance.state == Game.GameState.Game)
			{
				if (isBuilding)
				{
					Building.Instance.UpdateBuilding();
				}
				else
				{

					Ray ray = new Ray(sphereForCast.transform.position, sphereForCast.transform.forward);
					RaycastHit hit = new RaycastHit();

					#region detect all info
					// Despite its name, isBonfire is set for any functional building.
					// isNotEndedBonfire marks a functional building whose action button should
					// stay visible.
					bool isEnemy = false; // detect enemy
					bool isTree = false; // detect tree
					bool isStone = false;
					bool isContainer = false; // detect container
					bool isBonfire = false;// detect bonfire
					bool isNotEndedBonfire = false;
					if (Physics.SphereCast(ray, sphereForCast.radius, out hit, 2, layerMask))
					{
						if (hit.collider.gameObject.layer == enemiesLayer)
						{
							// An enemy only counts if its collider has an attached rigidbody whose
							// object carries an Animal component.
							Animal animal = (hit.collider.attachedRigidbody != null) ? hit.collider.attachedRigidbody.gameObject.GetComponent<Animal>() : null;
							if (animal != null)
							{
								isEnemy = true;
								Game.Instance.enemyBarProgress.fillAmount = animal.Health / animal.maxHealth;
								Game.Instance.enemyBarLabel.text = animal.tag;
							}
						}
						else if (hit.collider.gameObject.layer == treesLayer)
						{
							isTree = true;
							// The bar shows accumulated chopping damage only for the tree being
							// hit now; any other tree reads 0.
							Game.Instance.treeBarProgress.fillAmount = (hit.collider.gameObject == currentTree) ? Mathf.Clamp01(currentTreeValue / maxTreeHP) : 0;
							Game.Instance.treeBarLabel.text = hit.collider.gameObject.tag;
						}
						else if (hit.collider.gameObject.layer == stonesLayer)
						{
							isStone = true;
							Game.Instance.stoneBarProgress.fillAmount = (hit.collider.gameObject == currentStone) ? Mathf.Clamp01(currentStoneValue / maxStoneHP) : 0;
						}
						else if (hit.collider.gameObject.layer == containerLayer)
						{
							if (!Game.Instance.actionButton.gameObject.activeSelf)
							{
								Game.Instance.actionButton.gameObject.SetActive(true);
							}
							actionButton.Type = ActionButton.ActionButtonType.Hand;
							isContainer = true;
							currentContainer = hit.collider.gameObject;
							Container container = hit.collider.gameObject.GetComponent<Container>();
							Game.Instance.containerBarLabel.text = (container != null) ? container.name : string.Empty;
						}
						else if (hit.collider.gameObject.layer == funcBuildingsLayer)
						{
							isBonfire = true;
							Game.Instance.funcBuildingsBarLabel.text = hit.collider.gameObject.tag.ToUpper();
							currentBuilding = hit.collider.gameObject;
							if (!Game.Instance.destroingButton.gameObject.activeSelf)
							{
								Game.Instance.destroingButton.gameObject.SetActive(true);
							}
							// Branches on tag to choose the progress value and the action button
							// mode for bonfire, garden and door.
							if (hit.collider.gameObject.tag == "Bonfire")
							{
								Bonfire currentBonfire = hit.collider.gameObject.GetComponent<Bonfire>();
								if (currentBonfire != null)
								{
									// The button is only switched on while relativeTimer is above
									// 0.001. isNotEndedBonfire is still set, so a button that is
									// already visible is not hidden below.
									float relativeTimer = currentBonfire.timer / currentBonfire.lifeTime;
									Game.Instance.funcBuildingsBarProgress.fillAmount = relativeTimer;
									if (!Game.Instance.actionButton.gameObject.activeSelf && relativeTimer > 0.001f)
									{
										Game.Instance.actionButton.gameObject.SetActive(true);
									}
									actionButton.Type = ActionButton.ActionButtonType.Bonfire;
									isNotEndedBonfire = true;
								}
								else if (Game.Instance.actionButton.gameObject.activeSelf)
								{
									Game.Instance.actionButton.gameObject.SetActive(false);
								}
							}
							else if (hit.collider.gameObject.tag == "Garden")
							{
								Garden currentGarden = hit.collider.gameObject.GetComponent<Garden>();
								if (currentGarden != null)
								{
									float relativeTimer = currentGarden.timer / currentGarden.growthTime;
									Game.Instance.funcBuildingsBarProgress.fillAmount = relativeTimer;
									// Only a finished garden offers harvesting; a growing one just
									// shows its progress.
									if (currentGarden.IsEnd)
									{
										if (!Game.Instance.actionButton.gameObject.activeSelf)
										{
											Game.Instance.actionButton.gameObject.SetActive(true);
										}
										isNotEndedBonfire = true; 
										actionButton.Type = ActionButton.ActionButtonType.Pumpkin;
									}
									else
									{
										isNotEndedBonfire = false;
									}
								}
								else if (Game.Instance.actionButton.gameObject.activeSelf)
								{
									Game.Instance.actionButton.gameObject.SetActive(false);
								}
							}

							else if (hit.collider.gameObject.tag == "Door")
							{
								// The Door component is looked up on the parent of the hit
								// collider, which UseDoor also relies on.
								Door door = (hit.collider.gameObject.transform.parent != null) ? hit.collider.gameObject.transform.parent.GetComponent<Door>() : null;
								if (door != null)
								{
									Game.Instance.funcBuildingsBarProgress.fillAmount = 1;
									if (!Game.Instance.actionButton.gameObject.activeSelf)
									{
										Game.Instance.actionButton.gameObject.SetActive(true);
									}
									isNotEndedBonfire = true;
									actionButton.Type = ActionButton.ActionButtonType.Door;
								}
								else if (Game.Instance.actionButton.gameObject.activeSelf)
								{
									Game.Instance.actionButton.gameObject.SetActive(false);
								}
							}
							else
							{
								// Other functional buildings get a full bar and no action, but
								// they can still be destroyed.
								Game.Instance.funcBuildingsBarProgress.fillAmount = 1;
								if (Game.Instance.actionButton.gameObject.activeSelf)
								{
									Game.Instance.actionButton.gameObject.SetActive(false);
								}
							}
						}
					}
					// Fallback when the narrow forward cast found nothing: a capsule from 1.5
					// units below to 1.5 units above the player, radius 0.5, tested only against
					// containers.
					if (!isTree && !isEnemy && !isStone && !isContainer && !isBonfire)
					{
						if (Physics.CapsuleCast(transform.position - 1.5f * Vector3.up, transform.position + 1.5f * Vector3.up, 0.5f, transform.forward, out hit, 2, 1 << containerLayer))
						{
							Container container = hit.collider.gameObject.GetComponent<Container>();
							if (container != null)
							{
								if (!Game.Instance.actionButton.gameObject.activeSelf)
								{
									Game.Instance.actionButton.gameObject.SetActive(true);
								}
								actionButton.Type = ActionButton.ActionButtonType.Hand;
								isContainer = true;
								currentContainer = hit.collider.gameObject;
								Game.Instance.containerBarLabel.text = (container != null) ? container.name : string.Empty;
							}
						}
					}
					// With nothing else in view, a recent bow target keeps the enemy panel up
					// until bowTargetLabelTimer runs out.
					if (!isTree && !isEnemy && !isStone && !isContainer && !isBonfire)
					{
						if (bowTargetLabelTimer > 0)
						{
							bowTargetLabelTimer -= Time.fixedDeltaTime;
							if (bowTarget != null)
							{
								isEnemy = true;
								Game.Instance.enemyBarProgress.fillAmount = bowTarget.Health / bowTarget.maxHealth;
								Game.Instance.enemyBarLabel.text = bowTarget.tag;
							}
							else
							{
								// The target was destroyed, so the timer is ended at once.
								bowTargetLabelTimer = -1;
							}
						}
					}
					#endregion

					#region Update Active
					// SetActive is called only when the state actually differs.
					if (Game.Instance.treeBar.activeSelf != isTree)
					{
						Game.Instance.treeBar.SetActive(isTree);
					}
					if (Game.Instance.enemyBar.activeSelf != isEnemy)
					{
						Game.Instance.enemyBar.SetActive(isEnemy);
					}
					if (Game.Instance.stoneBar.activeSelf != isStone)
					{
						Game.Instance.stoneBar.SetActive(isStone);
					}
					if (Game.Instance.containerBar.activeSelf != isContainer)
					{
						Game.Instance.containerBar.SetActive(isContainer);
					}
					if (Game.Instance.funcBuildingsBar.activeSelf != isBonfire)
					{
						Game.Instance.funcBuildingsBar.SetActive(isBonfire);
					}
					// The action button stays only for a container or an actionable building found
					// this step.
					if (!isContainer && !isNotEndedBonfire && Game.Instance.actionButton.gameObject.activeSelf)
					{
						Game.Instance.actionButton.gameObject.SetActive(false);
					}
					if (!isBonfire && Game.Instance.destroingButton.gameObject.activeSelf)
					{
						Game.Instance.destroingButton.gameObject.SetActive(false);
					}
					// torchScript.TimeValue supplies the fill fraction.
					if (Game.Instance.torchButton.gameObject.activeSelf)
					{
						Game.Instance.torchButtonFilling.fillAmount = torchScript.TimeValue();
					}
					#endregion

				}
			}
		}

		/// <summary>
		/// Fades the overlay by 0.5 per second down to the floor max(0, 0.5 - relativeHealth).
		/// Example: at 20% health it settles at 0.3; above 50% it fades to 0.
		/// </summary>
		void UpdateRedRect(float deltaTime)
		{
			if (redRectAlpha > Mathf.Max(0, 0.5f - relativeHealth))
			{
				redRectAlpha = Mathf.Clamp(redRectAlpha - deltaTime * 0.5f, Mathf.Max(0, 0.5f - relativeHealth), 1);
				Game.Instance.redRect.color = new Color(1, 1, 1, redRectAlpha);
			}
		}

		/// <summary>
		/// Any nocked arrow is discarded. Choosing the weapon already held only draws it again
		/// through TakeOutWeapon. Switching clears the previous item's used flag. A weapon other
		/// than the dagger turns a lit torch off through OnTorchButton.
		/// </summary>
		void SelectWeapon (Weapon selectedWeapon, InventoryItem item)
		{
			if (currentArrow != null)
			{
				Destroy(currentArrow.gameObject);
				currentArrow = null;
			}
			if (currentWeapon != null)
			{
				if (currentWeapon == selectedWeapon)
				{
					TakeOutWeapon();
					return;
				}
				currentWeaponItem.ui.used = false;
				currentWeapon.model.SetActive (false);
			}
			currentWeapon = selectedWeapon;
			currentWeaponItem = item;
			currentWeaponItem.ui.used = true;
			currentWeapon.model.SetActive (true);
			Game.Instance.attackButtonSprite.gameObject.SetActive(true);
			Game.Instance.attackButtonSprite.enabled = true;
			Game.Instance.attackButtonSprite.sprite = currentWeapon.sprite;

			Game.Instance.weaponButton.gameObject.SetActive(true);
			Game.Instance.weaponButtonSprite.sprite = currentWeapon.sprite;
			anim.Play (selectedWeapon.takeOutAnimationName, -1, 0);

			if (currentWeapon.type != Weapon.WeaponType.Dagger && torch.activeSelf)
			{
				OnTorchButton();
			}
		}

		/// <summary>
		/// Only starts the cooldown and the animation, and only while the weapon model is shown.
		/// For the bow it spawns a fresh arrow at arrowPos and replaces any earlier one, which
		/// BowShot fires later.
		/// </summary>
		public void Attack ()
		{
			if (attackTimer < 0 && currentWeapon != null && currentWeapon.model.activeSelf)
			{
				attackTimer = currentWeapon.delay;
				anim.Play (currentWeapon.attackAnimationName, -1, 0);
				if (currentWeapon.type == Weapon.WeaponType.Bow)
				{
					if (currentArrow != null)
					{
						Destroy(currentArrow.gameObject);
					}
					GameObject arrowGo = Instantiate (arrowPref, arrowPos.position, arrowPos.rotation) as GameObject;
					arrowGo.transform.parent = arrowPos;
					currentArrow = arrowGo.GetComponent<Arrow> ();
				}
			}
		}

		GameObject currentContainer;
		/// <summary>
		/// Uses the container last detected by FixedUpdate. currentContainer is not cleared when
		/// the container leaves view.
		/// </summary>
		public void OpenContainer()
		{
			if (currentContainer != null)
			{
				Container container = currentContainer.GetComponent<Container>();
				if (container != null)
				{
					inventory.ShowContainer (container, true);
				}
			}
		}

		GameObject currentBuilding;
		/// <summary>
		/// Adds one pumpkin. The bag button pulses when it is the first one.
		/// </summary>
		public void Harvest()
		{
			if (currentBuilding != null)
			{
				Garden garden = currentBuilding.GetComponent<Garden>();
				if (garden != null)
				{
					int pumpkinCount = inventory.GetPluralItemCount(ItemType.Pumpkin);
					inventory.SetPluralItemCount(ItemType.Pumpkin, pumpkinCount + 1);

					if (pumpkinCount <= 0) {
						Game.Instance.bagButton.gameObject.GetComponent<UITween>().Enabled = true;
					}
					garden.Type = garden.Type;
				}
			}
		}

		public void UseDoor()
		{
			if (currentBuilding != null && currentBuilding.transform.parent != null)
			{
				Door door = currentBuilding.transform.parent.GetComponent<Door>();
				if (door != null)
				{
					// Passes the player's position to the door's own handler.
					door.UseDoor(transform.position);
				}
			}
		}


		/// <summary>
		/// Clears currentBuilding so a second press does nothing until FixedUpdate finds another
		/// building.
		/// </summary>
		public void DestroyBuilding()
		{
			if (currentBuilding != null)
			{
				Building.Instance.DestroyBuilding(currentBuilding);
				currentBuilding = null;
			}
		}

		/// <summary>
		/// Chopping damage is summed per tree and restarts at 0 when a different tree is hit.
		/// Example: woodDamage 250 averages four hits to reach maxTreeHP 1000.
		/// </summary>
		GameObject currentTree;
		float currentTreeValue;
		float maxTreeHP = 1000;
		int woodReward = 3;
		int leafReward = 3;


		GameObject currentStone;
		float currentStoneValue;
		float maxStoneHP = 1000;
		int stoneReward = 3;
		// Animation Event
		public void HitTarget()
		{
			if (currentWeapon != null)
			{
				Ray ray = new Ray(sphereForCast.transform.position, sphereForCast.transform.forward);
				RaycastHit hit = new RaycastHit();
				if (Physics.SphereCast(ray, sphereForCast.radius, out hit, currentWeapon.distance, layerMask))
				{
					if (hit.collider.gameObject.layer == enemiesLayer)
					{
						HitableObject target = (hit.collider.attachedRigidbody != null) ? hit.collider.attachedRigidbody.gameObject.GetComponent<HitableObject>() : null;
						if (target != null)
						{
							target.GetHit(currentWeapon.damage * Random.Range(0.8f, 1.2f));
							UISounds.PlaySoundWithAudioSource("bag");
						}
					}
					else if (hit.collider.gameObject.layer == treesLayer)
					{
						if (hit.collider.gameObject != currentTree)
						{
							currentTree = hit.collider.gameObject;
							currentTreeValue = 0;
						}
						currentTreeValue += currentWeapon.woodDamage * Random.Range(0.8f, 1.2f);
						if (currentTreeValue >= maxTreeHP)
						{
							currentTree = null;
							currentTreeValue = 0;

							int woodCount = inventory.GetPluralItemCount(ItemType.Wood);
							int leafCount = inventory.GetPluralItemCount(ItemType.Leaf);
							inventory.SetPluralItemCount(ItemType.Wood, woodCount + woodReward);
							// The leaf count is raised by woodReward; both rewards are 3.
							inventory.SetPluralItemCount(ItemType.Leaf, leafCount + woodReward);
							if (woodCount <= 0 || leafCount <= 0) {
								Game.Instance.bagButton.gameObject.GetComponent<UITween>().Enabled = true;
							}
							UISounds.PlaySound ("food");
							LocationController.Instance.RemoveTree (hit.collider.gameObject);
						}
						UISounds.PlaySoundWithAudioSource("tree");

					}
					else if (hit.collider.gameObject.layer == stonesLayer)
					{
						if (hit.collider.gameObject != currentStone)
						{
							currentStone = hit.collider.gameObject;
							currentStoneValue = 0;
						}
						currentStoneValue += currentWeapon.stoneDamage * Random.Range(0.8f, 1.2f);
						if (currentStoneValue >= maxStoneHP)
						{
							currentStone = null;
							currentStoneValue = 0;

							int stoneCount = inventory.GetPluralItemCount(ItemType.Stone);
							inventory.SetPluralItemCount(ItemType.Stone, stoneCount + stoneReward);
							if (stoneCount <= 0) {
								Game.Instance.bagButton.gameObject.GetComponent<UITween>().Enabled = true;
							}
							UISounds.PlaySound ("food");
						}
						UISounds.PlaySoundWithAudioSource("mining");
					}
				}
				else
				{
					UISounds.PlaySound("attack");
				}
			}
		}

		/// <summary>
		/// Detaches the arrow and launches it along its forward axis at arrowVelocity. currentArrow
		/// is cleared so the next Attack does not destroy the arrow in flight.
		/// </summary>
		public void BowShot()
		{
			if (currentArrow != null)
			{
				currentArrow.transform.parent = null;
				currentArrow.StartArrow(currentArrow.transform.forward * arrowVelocity);
				currentArrow.transform.GetChild(0).gameObject.layer = 0;
				UISounds.PlaySound("attack");
			}
			currentArrow = null;
		}

		/// <summary>
		/// Entry point of HitableObject for damage to the player. It is ignored once the player is
		/// dead.
		/// </summary>
		public void GetHit(float _damage)
		{
			if (!isDead)
			{
				Health -= _damage;
				UISounds.PlaySoundWithAudioSource("bag");
			}
		}

		/// <summary>
		/// Leaving the Game state stops the stat and input logic. Update then runs the endDelay
		/// countdown to Lose.
		/// </summary>
		void Death ()
		{
			Game.Instance.state = Game.GameState.Action;
			isDead = true;
		}

		/// <summary>
		/// Hides the model but keeps currentWeapon, so OnWeaponButton can draw it again. Attack
		/// refuses to run while the model is hidden.
		/// </summary>
		public void TakeInWeapon ()
		{
			if (currentArrow != null)
			{
				Destroy(currentArrow.gameObject);
				currentArrow = null;
			}
			if (currentWeapon != null)
			{
				currentWeapon.model.SetActive (false);
				Game.Instance.attackButtonSprite.enabled = false;
			}
		}

		/// <summary>
		/// Drawing a weapon cancels any building in progress.
		/// </summary>
		public void TakeOutWeapon()
		{
			if (currentArrow != null)
			{
				Destroy(currentArrow.gameObject);
				currentArrow = null;
			}
			if (currentWeapon != null)
			{
				Building.Instance.Cancel();
				currentWeapon.model.SetActive(true);
				Game.Instance.attackButtonSprite.gameObject.SetActive(true);
				Game.Instance.attackButtonSprite.enabled = true;
				Game.Instance.attackButtonSprite.sprite = currentWeapon.sprite;
				anim.Play(currentWeapon.takeOutAnimationName, -1, 0);

				if (currentWeapon.type != Weapon.WeaponType.Dagger && torch.activeSelf)
				{
					OnTorchButton();
				}
			}
		}

		public void OnWeaponButton()
		{
			if (currentWeapon != null)
			{
				if (currentWeapon.model.activeSelf)
				{
					TakeInWeapon();
				}
				else
				{
					TakeOutWeapon();
				}
			}
		}

		public void TakeOutDagger (InventoryItem item)
		{
			SelectWeapon (dagger, item);
		}

		public void TakeOutHammer (InventoryItem item)
		{
			SelectWeapon (hammer, item);
		}

		public void TakeOutAxe (InventoryItem item)
		{
			SelectWeapon (axe, item);
		}

		public void TakeOutSpear (InventoryItem item)
		{
			SelectWeapon (spear, item);
		}

		public void TakeOutBow (InventoryItem item)
		{
			SelectWeapon (bow, item);
		}

		/// <summary>
		/// The first torch shows and pulses the torch button. The previous torch item's used flag
		/// is cleared. The "as" cast passes null to ResetTorch when the item is not a
		/// TorchInventoryItem.
		/// </summary>
		public void TakeOutTorch(InventoryItem _newTorch)
		{
			if (!Game.Instance.torchButton.gameObject.activeSelf)
			{
				Game.Instance.torchButton.gameObject.SetActive(true);
				Game.Instance.torchButton.gameObject.GetComponent<UITween>().Enabled = true;
			}
			if (torchScript.torchItem != null)
			{
				torchScript.torchItem.ui.used = false;
			}
			torchScript.ResetTorch(_newTorch as TorchInventoryItem);
			_newTorch.ui.used = true;
		}

		public void Eat()
		{
		}

		/// <summary>
		/// Shows the rewarded video only when it is ready; otherwise the press does nothing.
		/// </summary>
		public void OnHealthButton()
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = HealthCallbackHandler };
				Advertisement.Show("rewardedVideo", options);
			}
		}

		public void OnSatietyButton()
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = SatietyCallbackHandler };
				Advertisement.Show("rewardedVideo", options);
			}
		}

		public void OnBonusPackButton()
		{
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = ResCallbackHandler };
				Advertisement.Show("rewardedVideo", options);
			}
		}

		public void OnMapButton()
		{
			Game.Instance.mapButton.gameObject.GetComponent<UITween>().Enabled = false;
		}

		public void OnBagButton()
		{
			Game.Instance.bagButton.gameObject.GetComponent<UITween>().Enabled = false;
		}

		public void OnTorchButton()
		{
			Game.Instance.torchButton.gameObject.GetComponent<UITween>().Enabled = false;
			torch.SetActive(!torch.activeSelf);
			if (torch.activeSelf && currentWeapon != null && currentWeapon.type != Weapon.WeaponType.Dagger)
			{
				TakeInWeapon();
			}
			if (torch.activeSelf && isBuilding)
			{
				Building.Instance.Cancel();
			}
		}

		/// <summary>
		/// Whatever the result, the handler ends by putting the state back to Game and resuming
		/// music. The None state and the pause set on Finished are undone right after the health
		/// refill.
		/// </summary>
		private void HealthCallbackHandler(ShowResult result)
		{
			switch (result)
			{
			case ShowResult.Finished:
				Debug.Log("Ad Finished. Rewarding player...");
				Game.Instance.state = Game.GameState.None;
				MusicPlayer.Instance.Pause ();
				Health = maxHealth;
				break;
			case ShowResult.Skipped:
				Debug.Log("Ad Skipped");
				break;
			case ShowResult.Failed:
				Debug.Log("Ad failed");
				break;
			}
			Game.Instance.state = Game.GameState.Game;
			MusicPlayer.Instance.Play ();
		}

		/// <summary>
		/// Random.Range with ints excludes the upper bound, so each of stone, wood and meat gains 1
		/// to 4.
		/// </summary>
		private void ResCallbackHandler(ShowResult result)
		{
			switch (result)
			{
			case ShowResult.Finished:
				Debug.Log("Ad Finished. Rewarding player...");
				Game.Instance.state = Game.GameState.None;
				MusicPlayer.Instance.Pause ();
				int myNewStoneCount = inventory.GetPluralItemCount(ItemType.Stone);
				inventory.SetPluralItemCount(ItemType.Stone, myNewStoneCount + Random.Range(1, 5));
				int myNewWoodCount = inventory.GetPluralItemCount(ItemType.Wood);
				inventory.SetPluralItemCount(ItemType.Wood, myNewWoodCount + Random.Range(1, 5));
				int myNewMeatCount = inventory.GetPluralItemCount(ItemType.Meat);
				inventory.SetPluralItemCount(ItemType.Meat, myNewMeatCount + Random.Range(1, 5));
				break;
			case ShowResult.Skipped:
				Debug.Log("Ad Skipped");
				break;
			case ShowResult.Failed:
				Debug.Log("Ad failed");
				break;
			}
			Game.Instance.state = Game.GameState.Game;
			MusicPlayer.Instance.Play ();
		}

		/// <summary>
		/// A finished ad refills satiety, which also clears isHungry through the setter. The state
		/// and music are restored for every result.
		/// </summary>
		private void SatietyCallbackHandler(ShowResult result)
		{
			switch (result)
			{
			case ShowResult.Finished:
				Game.Instance.state = Game.GameState.None;
				Satiety = 1;
				break;
			case ShowResult.Skipped:
				break;
			case ShowResult.Failed:
				break;
			}
			Game.Instance.state = Game.GameState.Game;
			MusicPlayer.Instance.Play ();
		}

		/// <summary>
		/// Touching a Crystal trigger counts it for Quests and removes it from the scene.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			if (other.tag == "Crystal")
			{
				Debug.Log("Crystal");
				Quests.Instance.CrystalCount++;
				Destroy(other.gameObject);
				UISounds.PlaySound("food");
			}
		}
	}
}
