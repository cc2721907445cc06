/*
 * Drives the placement of player-built structures. Each call to UpdateBuilding casts a ray from
 * the main camera's screen, moves a tinted preview object onto the hit point and, for each type,
 * snaps it to an existing floor, wall, roof, doorway or garden while testing for overlaps and
 * ground support. The result is kept in isOK and shown on the preview as green or red. OK swaps
 * the preview for the real prefab, records it in the matching list and takes one item from the
 * player's inventory, while Cancel drops the preview and leaves building mode. DestroyBuilding
 * removes a placed piece by its tag and, for floors and doorways, also removes the pieces resting
 * on or hanging in them.
 */
namespace Survival
{
	using System.Collections.Generic;
	using UnityEngine;

	public class Building : MonoBehaviour
	{
		/// <summary>
		/// Singleton assigned in Awake; a Building that wakes later replaces it.
		/// </summary>
		public static Building Instance;

        /// <summary>
        /// Selects which Building* check UpdateBuilding runs and which prefabs CreateTempBuilding
        /// and OK load.
        /// </summary>
        public Buildings.BuildingType buildingType;
		public Camera cam;
		/// <summary>
		/// The preview object. The Building* methods create it only while it is null, and Cancel
		/// and OK destroy it, so a preview of a different type appears only after the current one
		/// has been cleared.
		/// </summary>
		private TempBuildingItem item;
		/// <summary>
		/// Helper transform used only by BuildingBonfire, which computes an orientation on it with
		/// LookAt before copying that rotation onto the preview.
		/// </summary>
		private Transform temp;
		/// <summary>
		/// Result of the last UpdateBuilding check; OK places nothing unless it is true.
		/// </summary>
		private bool isOK;
        /// <summary>
        /// Layer indices, not masks; they are shifted into bit masks wherever a physics query needs
        /// them.
        /// </summary>
        public int terrainLayer;
        public int buildingsLayer;
		/// <summary>
		/// Built in Start from both layers, so raycasts see terrain and placed buildings but
		/// nothing else. With layers 8 and 9, for example, the mask is 256 | 512 = 768.
		/// </summary>
		private int layerMask;

        /// <summary>
        /// Lists of placed pieces, filled by OK and trimmed by DestroyBuilding. The gardens list
        /// holds Garden components instead of transforms.
        /// </summary>
        [HideInInspector]
        public List<Transform> floors;
        [HideInInspector]
        public List<Transform> walls;
        [HideInInspector]
        public List<Transform> wallWindows;
        [HideInInspector]
        public List<Transform> wallDoors;
        [HideInInspector]
        public List<Transform> roofs;
        [HideInInspector]
        public List<Transform> doors;
        [HideInInspector]
        public List<Transform> bonfires;
        [HideInInspector]
        public List<Garden> gardens;

		/// <summary>
		/// Creates the lists before any Start runs, so other scripts can already use them in their
		/// own Start.
		/// </summary>
		private void Awake()
		{
			Instance = this;

			this.floors = new List<Transform>();
			this.walls = new List<Transform>();
			this.wallWindows = new List<Transform>();
			this.wallDoors = new List<Transform>();
            this.roofs = new List<Transform>();
            this.doors = new List<Transform>();
            this.bonfires = new List<Transform>();
		}

		private void Start()
		{
			this.layerMask = (1 << this.terrainLayer) | (1 <<this.buildingsLayer);
			// A bare empty object created at runtime; it has no renderer and only serves as a
			// scratch transform.
			this.temp = new GameObject("___temp_building").transform;
		}

		/// <summary>
		/// Re-runs the check for the current type, which moves the preview and retints it.
		/// WallWindow and WallDoor share BuildingWall's snapping rules, and only their prefabs
		/// differ. A type with no case leaves isOK and the preview unchanged.
		/// </summary>
		public void UpdateBuilding()
		{
			switch (this.buildingType)
			{
			case Buildings.BuildingType.Bonfire:
				this.isOK = this.BuildingBonfire();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.Floor:
				this.isOK = this.BuildingFloor();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.Wall:
				this.isOK = this.BuildingWall();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.WallWindow:
				this.isOK = this.BuildingWall();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.WallDoor:
				this.isOK = this.BuildingWall();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.Roof:
				this.isOK = this.BuildingRoof();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.Door:
				this.isOK = this.BuildingDoor();
				this.ResetTempItem(this.isOK);
				break;
			case Buildings.BuildingType.Pumpkin:
				this.isOK = this.BuildingGarden();
				this.ResetTempItem(this.isOK);
				break;
			}
		}

		/// <summary>
		/// Sets the red and green parts of every material's _TintColor on the preview. When isOK is
		/// true the tint is pure green (r 0, g 1), otherwise pure red (r 1, g 0); blue and alpha
		/// are kept from the material. The colour follows the isOK field.
		/// </summary>
		private void ResetTempItem(bool ok)
		{
			foreach (var i in this.item.renderers)
			{
				foreach (var j in i.materials)
				{
					var color = j.GetColor("_TintColor");
					color.r = (this.isOK ? 0 : 1);
					color.g = (this.isOK ? 1 : 0);
					j.SetColor("_TintColor", color);
                }
			}
		}

		/// <summary>
		/// Instantiates the highlighted preview prefab for a type from Resources; Pumpkin uses the
		/// Garden prefab. The prefab must carry a TempBuildingItem, whose renderers ResetTempItem
		/// tints.
		/// </summary>
		private TempBuildingItem CreateTempBuilding(Buildings.BuildingType type)
		{
			GameObject i = null;

			switch (type)
			{
			case Buildings.BuildingType.Bonfire:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Bonfire"));
				break;
			case Buildings.BuildingType.Floor:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Floor"));
				break;
			case Buildings.BuildingType.Wall:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Wall"));
				break;
			case Buildings.BuildingType.WallWindow:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/WallWindow"));
				break;
			case Buildings.BuildingType.WallDoor:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/WallDoor"));
				break;
			case Buildings.BuildingType.Roof:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Roof"));
				break;
			case Buildings.BuildingType.Door:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Door"));
				break;
			case Buildings.BuildingType.Pumpkin:
				i = Instantiate(Resources.Load<GameObject>("Buildings/Highlighted/Garden"));
				break;
			}

			var building = i.GetComponent<TempBuildingItem>();
			i.name = building.name;
			return building;
		}

		/// <summary>
		/// Can be called when no preview is active. It also ends the player's building mode and
		/// hides the attack button sprite.
		/// </summary>
		public void Cancel()
		{
			if (this.item != null)
			{
				Destroy(this.item.gameObject);
				this.item = null;
			}

			if (PlayerController.Instance.isBuilding)
			{
				PlayerController.Instance.isBuilding = false;
				Game.Instance.attackButtonSprite.enabled = false;
			}
		}

		/// <summary>
		/// Does nothing unless the last check passed. The real prefab is spawned at the preview's
		/// position and rotation, so the snapping done by the Building* methods fixes the final
		/// pose.
		/// </summary>
		public void OK()
		{
            if (this.isOK)
            {
				GameObject i = null;
                var type = Items.ItemType.Bonfire;

                switch (this.buildingType)
				{
				case Buildings.BuildingType.Bonfire:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Bonfire"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.Bonfire;
					var bonfire = i.GetComponent<Bonfire>();
					// A new bonfire starts with its timer at its full lifeTime.
					bonfire.timer = bonfire.lifeTime;
					this.bonfires.Add(i.transform);
					break;
				case Buildings.BuildingType.Floor:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Floor"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.Floor;
					this.floors.Add(i.transform);
					break;
				case Buildings.BuildingType.Wall:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Wall"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.Wall;
					this.walls.Add(i.transform);
					break;
				case Buildings.BuildingType.WallWindow:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/WallWindow"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.WallWindow;
					this.wallWindows.Add(i.transform);
					break;
				case Buildings.BuildingType.WallDoor:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/WallDoor"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.WallDoor;
					this.wallDoors.Add(i.transform);
					break;
				case Buildings.BuildingType.Roof:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Roof"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.Roof;
					this.roofs.Add(i.transform);
					break;
				case Buildings.BuildingType.Door:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Door"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.Door;
					this.doors.Add(i.transform);
					break;
				case Buildings.BuildingType.Pumpkin:
					i = (GameObject)Instantiate(Resources.Load<GameObject>("Buildings/Garden"), this.item.transform.position, this.item.transform.rotation);
					type = Items.ItemType.PumpkinGarden;
					// The Garden component is added at runtime rather than read from the prefab,
					// and is then set to grow pumpkins.
					var garden = i.AddComponent<Garden>();
                        this.gardens.Add(garden);
                        garden.Type = Garden.PlantType.Pumpkin;
					break;
				}

				// The preview is discarded, and the next UpdateBuilding call creates a fresh one.
				Destroy(this.item.gameObject);
				this.item = null;

				// Consumes one of the matching items. With 3 left the count becomes 2 and building
				// continues; with 1 left it becomes 0 and Cancel ends building mode.
				var count = PlayerController.Instance.inventory.GetPluralItemCount(type) - 1;
				PlayerController.Instance.inventory.SetPluralItemCount(type, count);

				if (count <= 0)
				{
					this.Cancel();
                }
            }
		}

		/// <summary>
		/// Bonfire placement uses a ray from the screen point at half width and 30% height,
		/// reaching 4 units.
		/// </summary>
		private bool BuildingBonfire()
		{
			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 4, this.layerMask);

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}

			var result = false;

			if (ok)
			{
				// Angle between the surface normal and world up; a value under 45 degrees means
				// ground no steeper than 45 degrees.
				var normal = Vector3.Angle(hit.normal, Vector3.up);
				// A bonfire is allowed on bare terrain with no building collider within 1 unit of
				// the hit point, or on top of a placed floor.
				var c1 = (hit.collider.gameObject.layer == this.terrainLayer && Physics.OverlapSphere(hit.point, 1f, (1 << this.buildingsLayer)).Length < 1
					|| (hit.collider.gameObject.layer == this.buildingsLayer && hit.collider.gameObject.tag == "Floor"));

				result = (normal < 45 && c1);
				this.item.transform.position = hit.point;
				this.temp.position = hit.point;
				// Points the helper along the normal. On steep faces (45 to 135 degrees) world up
				// is a usable up hint. Near-flat normals are almost parallel to world up, which
				// LookAt cannot use as a hint, so world right is used for them instead.
				this.temp.LookAt(hit.point + hit.normal, (normal > 45 && normal < 135 ? Vector3.up : Vector3.right));
				this.item.transform.rotation = this.temp.rotation;
				this.item.transform.Rotate(new Vector3(90.0f, 0, 0));
			}
			else
			{
				// On a miss the preview floats at the ray's full length, and the result stays
				// false (red).
				this.item.transform.position = ray.origin + ray.direction * 4;
			}

            return result;
		}

        /// <summary>
        /// Floor placement uses a 6-unit ray at 40% screen height. A new floor snaps to a side of
        /// the nearest existing floor if one is found; otherwise it sits freely on terrain.
        /// </summary>
        private bool BuildingFloor()
		{
			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.4f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 6, this.layerMask);

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}
            
			var result = false;
            
			if (ok)
			{
				// The result is true only on paths that reach the end. Every failing check returns
				// false directly, which leaves the preview wherever it was last moved.
				result = true;
				this.item.transform.position = hit.point;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;

				// Only bare terrain or an existing floor can be targeted.
				if ((hit.collider.gameObject.layer != this.terrainLayer) && (hit.collider.gameObject.layer != this.buildingsLayer || hit.collider.gameObject.tag != "Floor"))
				{
					return false;
				}
                
				GameObject floor = null;

				if (hit.collider.gameObject.layer == this.buildingsLayer && hit.collider.gameObject.tag == "Floor")
				{
					floor = hit.collider.gameObject;
				}
				else
				{
					// On terrain, searches 4 units around the hit for floor-tagged building
					// colliders and keeps the one whose position is closest to the hit point, so a
					// floor placed beside a group attaches to its nearest member.
					var os = Physics.OverlapSphere(this.item.transform.position, 4f, (1 << this.buildingsLayer));

					foreach (var o in os)
					{
						if (o.gameObject.tag == "Floor")
						{
							if (floor != null)
							{
								if (Vector3.Distance(hit.point, o.gameObject.transform.position) < Vector3.Distance(hit.point, floor.transform.position))
								{
									floor = o.gameObject;
								}
							}
							else
							{
								floor = o.gameObject;
							}
						}
					}
				}

				if (floor != null)
				{
					var local = floor.transform.InverseTransformPoint(hit.point);

					if (local.y < -0.8f && local.y > 0.2f)
					{
						return false;
					}

					// The side of the reference floor that the hit lies on decides where the new
					// floor is snapped. If another floor or building already takes that side, the
					// placement is rejected.
					var side = Buildings.FloorSideOfLocalPoint(local);

					if (Buildings.CheckOtherFloorOrBuildingsForFloor(side, floor.transform, (1 << this.buildingsLayer)))
					{
						return false;
					}

					this.item.transform.position = Buildings.PointOfFloorSide(side, floor.transform);
					this.item.transform.rotation = floor.transform.rotation;

					var r = new Ray(this.item.transform.TransformPoint(1.4f, 1f, 1.4f), Vector3.down);
					var rh = new RaycastHit();

                    // Five downward probes from the snapped pose. The centre probe starts 1 unit
                    // up with length 3, and the four corner probes start at ±1.4, 0.19 up, with
                    // length 2.19, so each reaches 2 units below the floor's origin. Every probe
                    // must hit terrain first; hitting a building or nothing rejects the spot, so
                    // the new floor needs ground under its centre and all corners.
                    for (int j = 0; j < 5; j++)
                    {
	                    if (j == 0) { r = new Ray(this.item.transform.TransformPoint(0.0f, 1f, 0.0f), Vector3.down); }
	                    if (j == 1) { r = new Ray(this.item.transform.TransformPoint(1.4f, 0.19f, 1.4f), Vector3.down); }
	                    if (j == 2) { r = new Ray(this.item.transform.TransformPoint(1.4f, 0.19f, -1.4f), Vector3.down); }
	                    if (j == 3) { r = new Ray(this.item.transform.TransformPoint(-1.4f, 0.19f, 1.4f), Vector3.down); }
	                    if (j == 4) { r = new Ray(this.item.transform.TransformPoint(-1.4f, 0.19f, -1.4f), Vector3.down); }

	                    if (Physics.Raycast(r, out rh, (j == 0 ? 3 : 2.19f), this.layerMask))
	                    {
		                    if (rh.collider.gameObject.layer != this.terrainLayer)
		                    {
			                    return false;
		                    }
	                    }
	                    else
	                    {
		                    return false;
	                    }
                    }
				}
				else
				{
					// A free-standing floor casts 6 units down at each corner (±1.4, ±1.4), in the
					// order (+,+), (-,+), (-,-), (+,-), and each ray must hit terrain.
					var hits = new Vector3[4];
					var r = new Ray(this.item.transform.TransformPoint(1.4f, 1f, 1.4f), Vector3.down);
					var rh = new RaycastHit();

					for (int j = 0; j < 4; j++)
					{
						r = new Ray(this.item.transform.TransformPoint((j < 1 || j > 2 ? 1.4f : -1.4f), 1f, (j > 1 ? -1.4f : 1.4f)), Vector3.down);

						if (Physics.Raycast(r, out rh, 6, this.layerMask))
						{
							if (rh.collider.gameObject.layer == this.terrainLayer)
							{
								hits[j] = rh.point;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}

					var maxHY = hits[0].y;
					var minHY = hits[0].y;

					foreach (var i in hits)
					{
						if (maxHY < i.y) { maxHY = i.y; }
						if (minHY > i.y) { minHY = i.y; }
					}

					// The floor is accepted if the corner heights differ by less than 1.4, and it
					// is then lifted to 0.1 above the highest corner. Heights 0.2, 0.5, 0.9 and
					// 1.0 give a spread of 0.8, so the floor passes and sits at y = 1.1.
					if (maxHY - minHY < 1.4f)
					{
						var p = this.item.transform.position;
						p.y = maxHY + 0.1f;
						this.item.transform.position = p;
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				// On a miss the preview hangs 6 units along the ray, turned to match the player.
				this.item.transform.position = ray.origin + ray.direction * 6;
				this.item.transform.rotation = PlayerController.Instance.transform.rotation;
			}

            return result;
		}

		/// <summary>
		/// Shared by plain walls, window walls and door walls. The ray must hit a placed floor, and
		/// the wall is built on the floor side nearest the hit.
		/// </summary>
		private bool BuildingWall()
		{
			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 6, this.layerMask);

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}
            
			var result = false;
            
			if (ok)
			{
                result = true;
				this.item.transform.position = hit.point;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;

				if (hit.collider.gameObject.layer != this.buildingsLayer || hit.collider.gameObject.tag != "Floor")
				{
					return false;
				}
                
                var floor = hit.collider.gameObject;
                var local = floor.transform.InverseTransformPoint(hit.point);
                var side = Buildings.FloorSideOfLocalPoint(local);

                this.item.transform.rotation = floor.transform.rotation;
                // Starts from the floor's rotation and turns about Y by the angle for that side,
                // so walls follow the floor grid rather than the player's facing.
                this.item.transform.Rotate(0, Buildings.WallRotationAngleOfFloorSide(side, floor.transform), 0);

                // Any building collider within 0.15 of that side's checking point means a wall is
                // already there.
                var os = Physics.OverlapSphere(Buildings.CheckingWallPointOfFloorSide(side, floor.transform), 0.15f, (1 << this.buildingsLayer));

                if (os.Length > 0)
                {
                    return false;
                }

                this.item.transform.position = Buildings.WallPointOfFloorSide(side, floor.transform);
            }
			else
			{
				this.item.transform.position = ray.origin + ray.direction * 6;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;
			}

            return result;
		}

		/// <summary>
		/// Roof placement either sits on top of a wall, window wall or door wall, or extends an
		/// existing roof sideways.
		/// </summary>
		private bool BuildingRoof()
		{
			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.4f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 6, this.layerMask);

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}
            
			var result = false;
            
			if (ok)
			{
				result = true;
				this.item.transform.position = hit.point;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;

				if (hit.collider.gameObject.layer != this.buildingsLayer || (hit.collider.gameObject.tag != "Wall" && hit.collider.gameObject.tag != "Window" && hit.collider.gameObject.tag != "Door" && hit.collider.gameObject.tag != "Roof"))
				{
					return false;
				}

				if (hit.collider.gameObject.tag == "Wall" || hit.collider.gameObject.tag == "Window" || hit.collider.gameObject.tag == "Door")
				{
					var wall = hit.collider.gameObject;
					this.item.transform.rotation = wall.transform.rotation;

					// Rejects the spot if any building collider already occupies the wall's roof
					// point.
					var os = Physics.OverlapSphere(Buildings.RoofPointOfWall(wall.transform), 0.15f, (1 << this.buildingsLayer));

					if (os.Length > 0)
					{
						return false;
					}

					this.item.transform.position = Buildings.RoofPointOfWall(wall.transform);
				}
				else if (hit.collider.gameObject.tag == "Roof")
				{
					var roof = hit.collider.gameObject;
					this.item.transform.rotation = roof.transform.rotation;
					var local = roof.transform.InverseTransformPoint(hit.point);
					// The side of the existing roof that the hit lies on chooses where the new
					// piece is added, and an occupied side rejects it.
					var side = Buildings.RoofSideOfLocalPoint(local);

					if (Buildings.CheckOtherRoofOrBuildingsForRoof(side, roof.transform, (1 << this.buildingsLayer)))
					{
						return false;
					}

					this.item.transform.position = Buildings.PointOfRoofSide(side, roof.transform);

					// An extending roof must have a floor under it. The first building collider
					// found at the floor point for the new roof position must be floor-tagged, or
					// the roof is rejected; only that first result is inspected.
					var os = Physics.OverlapSphere(Buildings.FloorPointForRoof(this.item.transform), 0.15f, (1 << this.buildingsLayer));

					if (os.Length < 1 || os[0].gameObject.tag != "Floor")
					{
						return false;
					}
				}
			}
			else
			{
				this.item.transform.position = ray.origin + ray.direction * 6;
				this.item.transform.rotation = PlayerController.Instance.transform.rotation;
			}

            return result;
		}

		/// <summary>
		/// Door placement hangs a door in a wall doorway. The doorway is targeted either directly
		/// or through the floor side whose wall slot holds one.
		/// </summary>
		private bool BuildingDoor()
		{
 			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 6, this.layerMask);

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}
            
			var result = false;
            
			if (ok)
			{
				result = true;
				this.item.transform.position = hit.point;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;

				if (hit.collider.gameObject.layer != this.buildingsLayer || (hit.collider.gameObject.tag != "Floor" && hit.collider.gameObject.tag != "Door Way"))
				{
					return false;
				}
                // Starts as the hit doorway; on the floor path it is replaced by whatever fills
                // that floor side.
                var doorway = (hit.collider.gameObject.tag == "Door Way" ? hit.collider.gameObject : null);

				if (hit.collider.gameObject.tag == "Floor")
				{
					var floor = hit.collider.gameObject;
                    var local = floor.transform.InverseTransformPoint(hit.point);
                    var side = Buildings.FloorSideOfLocalPoint(local);

                    this.item.transform.rotation = floor.transform.rotation;
					this.item.transform.Rotate(0, Buildings.WallRotationAngleOfFloorSide(side, floor.transform), 0);

                    var os = Physics.OverlapSphere(Buildings.CheckingWallPointOfFloorSide(side, floor.transform), 0.15f, (1 << this.buildingsLayer));

                    if (os.Length < 0)
                    {
                        return false;
                    }

					// Every collider at the floor side's wall slot must be a doorway. Otherwise a
					// plain wall or window stands there and the door is rejected. If several
					// doorways are found, the last one is used.
					foreach (var o in os)
					{
						doorway = o.gameObject;

						if (doorway.gameObject.tag != "Door Way")
						{
							return false;
						}
					}
				}
				
				// Rejects the spot when there is nothing to hang the door in, such as a floor side
				// with no wall yet.
				if (doorway == null) { return false; }

				this.item.transform.rotation = doorway.transform.rotation;

                {
                    // Probes both leaf positions, 0.75 either side of the doorway centre at height
                    // 1.5. Any non-doorway collider there, such as a door already placed, rejects
                    // the spot. DestroyDoorWay probes the same two points to find the doors to
                    // remove, so the two sets of points must stay in step.
                    var os = Physics.OverlapSphere(doorway.transform.TransformPoint(-0.75f, 1.5f, 0.0f), 0.3f, (1 << this.buildingsLayer));

                    foreach (var o in os)
                    {
                        if (o.gameObject.tag != "Door Way")
                        {
                            return false;
                        }
                    }
                }
                {
                    var os = Physics.OverlapSphere(doorway.transform.TransformPoint(0.75f, 1.5f, 0.0f), 0.3f, (1 << this.buildingsLayer));

                    foreach (var o in os)
                    {
                        if (o.gameObject.tag != "Door Way")
                        {
                            return false;
                        }
                    }
                }

				// The door is placed at the doorway's own origin and takes its rotation.
				this.item.transform.position = doorway.transform.TransformPoint(0, 0, 0);
			}
			else
			{
				this.item.transform.position = ray.origin + ray.direction * 6;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;
			}

            return result;
		}

		/// <summary>
		/// Garden placement follows BuildingFloor with a smaller footprint, using corners at ±0.95.
		/// It snaps to the nearest existing garden within 4 units, or else stands on terrain. Here
		/// the result starts true, and only a miss sets it false.
		/// </summary>
		private bool BuildingGarden()
		{
			var hit = new RaycastHit();
			var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.4f, 0.0f));
			bool ok = Physics.Raycast(ray, out hit, 6, this.layerMask);
			var result = true;

			if (this.item == null)
			{
				this.item = this.CreateTempBuilding(this.buildingType);
			}

			if (ok)
			{
				this.item.transform.position = hit.point;
				this.item.transform.rotation = PlayerController.Instance.transform.rotation;

				if ((hit.collider.gameObject.layer != this.terrainLayer) && (hit.collider.gameObject.layer != this.buildingsLayer || hit.collider.gameObject.tag != "Garden"))
				{
					return false;
				}
                
				GameObject garden = null;

				if (hit.collider.gameObject.layer == this.buildingsLayer && hit.collider.gameObject.tag == "Garden")
				{
					garden = hit.collider.gameObject;
				}
				else
				{
					var os = Physics.OverlapSphere(this.item.transform.position, 4f, (1 << this.buildingsLayer));

					foreach (var o in os)
					{
						if (o.gameObject.tag == "Garden")
						{
							if (garden != null)
							{
								if (Vector3.Distance(hit.point, o.gameObject.transform.position) < Vector3.Distance(hit.point, garden.transform.position))
								{
									garden = o.gameObject;
								}
							}
							else
							{
								garden = o.gameObject;
							}
						}
					}
				}

				if (garden != null)
				{
					var local = garden.transform.InverseTransformPoint(hit.point);

					if (local.y < -0.6f && local.y > 0.2f)
					{
						return false;
					}

					var side = Buildings.GardenSideOfLocalPoint(local);

					if (Buildings.CheckOtherGardenOrBuildingsForGarden(side, garden.transform, (1 << this.buildingsLayer)))
					{
						return false;
					}

					this.item.transform.position = Buildings.PointOfGardenSide(side, garden.transform);
					this.item.transform.rotation = garden.transform.rotation;

					var r = new Ray(this.item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down);
					var rh = new RaycastHit();

                    // Five downward probes, each 2 long, start 1 unit above the snapped garden's
                    // centre and corners. Each must hit terrain, so a garden cannot overhang a
                    // building or empty space.
                    for (int j = 0; j < 5; j++)
                    {
	                    if (j == 0) { r = new Ray(this.item.transform.TransformPoint(0.0f, 1f, 0.0f), Vector3.down); }
	                    if (j == 1) { r = new Ray(this.item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down); }
	                    if (j == 2) { r = new Ray(this.item.transform.TransformPoint(0.95f, 1f, -0.95f), Vector3.down); }
	                    if (j == 3) { r = new Ray(this.item.transform.TransformPoint(-0.95f, 1f, 0.95f), Vector3.down); }
	                    if (j == 4) { r = new Ray(this.item.transform.TransformPoint(-0.95f, 1f, -0.95f), Vector3.down); }

	                    if (Physics.Raycast(r, out rh, 2, this.layerMask))
	                    {
		                    if (rh.collider.gameObject.layer != this.terrainLayer)
		                    {
			                    return false;
		                    }
	                    }
	                    else
	                    {
		                    return false;
	                    }
                    }
				}
				else
				{
					var hits = new Vector3[4];
					var r = new Ray(this.item.transform.TransformPoint(0.95f, 1f, 0.95f), Vector3.down);
					var rh = new RaycastHit();

					for (int j = 0; j < 4; j++)
					{
						r = new Ray(this.item.transform.TransformPoint((j < 1 || j > 2 ? 0.95f : -0.95f), 1f, (j > 1 ? -0.95f : 0.95f)), Vector3.down);

						if (Physics.Raycast(r, out rh, 2, this.layerMask))
						{
							if (rh.collider.gameObject.layer == this.terrainLayer)
							{
								hits[j] = rh.point;
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}

					var maxHY = hits[0].y;
					var minHY = hits[0].y;

					foreach (var i in hits)
					{
						if (maxHY < i.y) { maxHY = i.y; }
						if (minHY > i.y) { minHY = i.y; }
					}

					// Free-standing gardens tolerate a corner height spread under 0.8 and sit
					// exactly at the highest corner, without the floor's 0.1 lift. Heights 0.1,
					// 0.3, 0.5 and 0.6 give a spread of 0.5 and y = 0.6.
					if (maxHY - minHY < 0.8f)
					{
						var p = this.item.transform.position;
						p.y = maxHY;
						this.item.transform.position = p;
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				result = false;
				this.item.transform.position = ray.origin + ray.direction * 6;
                this.item.transform.rotation = PlayerController.Instance.transform.rotation;
			}

			return result;
		}

		/// <summary>
		/// Removes a placed piece by its tag and keeps the lists in step. Floors and doorways go
		/// through helpers that also take down what depends on them. Tags with no case do nothing.
		/// </summary>
		public void DestroyBuilding(GameObject building)
		{
			switch (building.tag)
            {
                case "Bonfire":
                this.bonfires.Remove(building.transform);
                Destroy(building);
				break;
                case "Wall":
                this.walls.Remove(building.transform);
                Destroy(building);
				break;
                case "Window":
                this.wallWindows.Remove(building.transform);
                Destroy(building);
				break;
                case "Door Way":
				this.DestroyDoorWay(building);
				break;
                case "Roof":
                this.roofs.Remove(building.transform);
                Destroy(building);
				break;
                case "Floor":
				this.DestroyFloor(building);
				break;
                case "Garden":
                // The gardens list holds Garden components, so the component is looked up in order
                // to remove it.
                var garden = building.GetComponent<Garden>();
                if (garden != null)
                {
					this.gardens.Remove(garden);
                }
				Destroy(building);
				break;
                case "Door":
                // A door's tagged object may be a child of the placed object. In that case its
                // parent is removed from doors and destroyed, which takes the child with it.
                if (building.transform.parent != null)
                {
					this.doors.Remove(building.transform.parent);
                    Destroy(building.transform.parent.gameObject);
                }
                else
                {
	                Destroy(building);
                }
				break;
			}
		}

        /// <summary>
        /// Removes a floor together with everything standing on it.
        /// </summary>
        private void DestroyFloor(GameObject building)
        {
            this.floors.Remove(building.transform);
            var os = Physics.OverlapSphere(building.transform.position, 6f, (1 << this.buildingsLayer));

            foreach (var o in os)
            {
                // Skipping the floor itself stops DestroyBuilding from sending it straight back
                // into DestroyFloor.
                if (o.gameObject == building)
                {
                    continue;
                }

                // A piece counts as resting on the floor when its position, in the floor's local
                // space, lies within 1.5 of the centre on x and z and between 1.5 below and 5
                // above. For example, (1.0, 2.0, -0.5) is inside and (2.0, 0, 0) is not. Each such
                // piece goes through DestroyBuilding, so its own dependents are handled too.
                var local = building.transform.InverseTransformPoint(o.transform.position);
                var contains = Mathf.Abs(local.x) < 1.5f && Mathf.Abs(local.z) < 1.5f && local.y < 5 && local.y > -1.5f;

                if (contains)
                {
                    this.DestroyBuilding(o.gameObject);
                }
            }

			Destroy(building);
        }

		/// <summary>
		/// Removes a door wall together with any door hanging in it.
		/// </summary>
		private void DestroyDoorWay(GameObject building)
		{
			this.wallDoors.Remove(building.transform);
            // Collects doors from both leaf probes without duplicates, since one door may touch
            // both spheres, then destroys each door before the doorway itself.
            var doors = new List<Transform>();
            var os = Physics.OverlapSphere(building.transform.TransformPoint(-0.75f, 1.5f, 0.0f), 0.3f, (1 << this.buildingsLayer));

            foreach (var o in os)
            {
                if (o.gameObject.tag == "Door" && !doors.Contains(o.transform))
                {
                    doors.Add(o.transform);
                }
            }

            os = Physics.OverlapSphere(building.transform.TransformPoint(0.75f, 1.5f, 0.0f), 0.3f, (1 << this.buildingsLayer));

            foreach (var o in os)
            {
                if (o.gameObject.tag == "Door" && !doors.Contains(o.transform))
                {
                    doors.Add(o.transform);
                }
            }

            foreach (var door in doors)
            {
                this.DestroyBuilding(door.gameObject);
            }

			Destroy(building);
		}
	}
}
