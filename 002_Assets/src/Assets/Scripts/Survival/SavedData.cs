/*
 * Writes game state to an XML string kept in PlayerPrefs under "Save" plus the slot number, and
 * rebuilds the scene from it. Save records the map flag, the player's pose and stats, the day
 * fraction, the inventory, the building pieces, the bonfires, the gardens and the ids of removed
 * trees. Load reads the same node paths, instantiates prefabs from Resources and registers them in
 * the Building lists. Numbers are written with F4 or F2 and joined with ';', ':' and ',', and Load
 * splits on those same characters, so any change to the format must be made in both methods. The
 * static mapUsed flag is shared by Save, Load and LoadDefault.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace Survival {
	public class SavedData {
		/// <summary>
		/// Saved as "used" or "notused". Load treats any text except "notused" as used, and
		/// LoadDefault clears it.
		/// </summary>
		public static bool mapUsed;

		/// <summary>
		/// Save takes any slot number, but Load only reads slots 0 to 2. The time string goes into
		/// a separate "SavingTime" key beside the XML.
		/// </summary>
		public static void Save(int saveNum, string timeStr, LocationController _location, PlayerController player, Level _level, Building _building) {
			XmlDocument document = new XmlDocument();
			XmlElement save = document.CreateElement("Save");
			document.AppendChild(save);

			XmlElement map = document.CreateElement("Map");
			save.AppendChild(map);
			map.InnerText = mapUsed ? "used" : "notused";


			XmlElement p = document.CreateElement("Player");
			save.AppendChild(p);

			XmlElement position = document.CreateElement("Position");
			p.AppendChild(position);
			// Written as "x;y;z" with four decimals. Load splits this on ';'.
			position.InnerText = player.transform.position.x.ToString("F4") + ";" + player.transform.position.y.ToString("F4") + ";" + player.transform.position.z.ToString("F4");
			
			XmlElement rotation = document.CreateElement("Rotation");
			p.AppendChild(rotation);
			// Only the yaw is kept. Load restores it through FirstPersonController.SetYRotation,
			// so pitch and roll are lost.
			rotation.InnerText = player.transform.rotation.eulerAngles.y.ToString("F4");
			
			XmlElement health = document.CreateElement("Health");
			p.AppendChild(health);
			// Stored as a fraction so Load can scale it by the maxHealth at load time. For
			// example, 50 of 100 is written as "0.5000".
			health.InnerText = (player.Health / player.maxHealth).ToString("F4");
			

			XmlElement satiety = document.CreateElement("Satiety");
			p.AppendChild(satiety);
			satiety.InnerText = player.Satiety.ToString("F4");
		

			XmlElement oxygen = document.CreateElement("Oxygen");
			p.AppendChild(oxygen);
			oxygen.InnerText = player.Oxygen.ToString("F4");


			XmlElement daytime = document.CreateElement("Daytime");
			save.AppendChild(daytime);
			// Also a fraction: a dayTimer of 300 with a dayLength of 600 is written as "0.5000",
			// and Load multiplies it back by dayLength.
			daytime.InnerText = (_level.dayTimer / _level.dayLength).ToString("F4");
			
			XmlElement inventory = document.CreateElement("Inventory");
			save.AppendChild(inventory);
			
			// Each item becomes one Item element holding its type as an enum int, a plural flag
			// and its count as text. An individual torch also stores its torchTimer in a "value"
			// attribute, which Load reads back.
			foreach(var item in player.inventory.inventory) {
				XmlElement itemData = document.CreateElement("Item");
				inventory.AppendChild(itemData);
				itemData.SetAttribute("type", ((int)item.type).ToString());
				itemData.SetAttribute("plural", item.plural ? "true" : "false");
				if (item.type == Items.ItemType.Torch && !item.plural) {
					var it = (TorchInventoryItem)item;
					if (it != null) {
						itemData.SetAttribute("value", it.torchTimer.ToString());
					}
				}
				itemData.InnerText = item.Count.ToString();
			}
			
/*==========BUILDINGS=========*/
			XmlElement b = document.CreateElement("Buildings");
			save.AppendChild(b);
			// Each non-empty list becomes one Building element whose type attribute holds the enum
			// int. Empty lists write nothing.
			if (_building.floors.Count > 0) AddBuildingsData(Buildings.BuildingType.Floor, _building.floors, document, b);
			if (_building.walls.Count > 0) AddBuildingsData(Buildings.BuildingType.Wall, _building.walls, document, b);
			if (_building.wallWindows.Count > 0) AddBuildingsData(Buildings.BuildingType.WallWindow, _building.wallWindows, document, b);
			if (_building.wallDoors.Count > 0) AddBuildingsData(Buildings.BuildingType.WallDoor, _building.wallDoors, document, b);
			if (_building.roofs.Count > 0) AddBuildingsData(Buildings.BuildingType.Roof, _building.roofs, document, b);
			if (_building.doors.Count > 0) AddBuildingsData(Buildings.BuildingType.Door, _building.doors, document, b);

			// Bonfire entries are "x:y:z:rx:ry:rz:timer:lifeTime;", eight fields that Load reads
			// as arr[0] to arr[7]. Transforms without a Bonfire component are skipped.
			XmlElement bonfires = document.CreateElement("Bonfires");
			save.AppendChild(bonfires);
			string bonfireData = string.Empty;
			foreach(var go in _building.bonfires) {
				var bonfire = go.gameObject.GetComponent<Bonfire>();
				if (bonfire == null)
					continue;
				bonfireData += go.position.x.ToString("F4") + ":" + go.position.y.ToString("F4") + ":" + go.position.z.ToString("F4") + ":";
				bonfireData += go.rotation.eulerAngles.x.ToString("F4") + ":" + go.rotation.eulerAngles.y.ToString("F4") + ":" + go.rotation.eulerAngles.z.ToString("F4") +  ":";
				bonfireData += bonfire.timer.ToString("F2") + ":" + bonfire.lifeTime.ToString("F2") + ";";
			}
			bonfires.InnerText = bonfireData;
		
			XmlElement gs = document.CreateElement("Gardens");
			save.AppendChild(gs);

			// One Pumpkin Garden element is always written, even with no gardens. A garden is
			// written only if its Type maps to an element in the switch. Entries are
			// "x:y:z:rx:ry:rz:timer;".
			XmlElement g = document.CreateElement("Garden");
			g.SetAttribute("type", ((int)Garden.PlantType.Pumpkin).ToString());
			gs.AppendChild(g);
			string gardenData = string.Empty;
			foreach(var go in _building.gardens) {
				if (go == null)
					continue;
				XmlElement gg = null;
				switch(go.Type) {
					case Garden.PlantType.Pumpkin: gg = g; break;
				}
				if (gg == null)
					continue;
				gardenData += go.transform.position.x.ToString("F4") + ":" + go.transform.position.y.ToString("F4") + ":" + go.transform.position.z.ToString("F4") + ":";
				gardenData += go.transform.rotation.eulerAngles.x.ToString("F4") + ":" + go.transform.rotation.eulerAngles.y.ToString("F4") + ":" + go.transform.rotation.eulerAngles.z.ToString("F4") + ":";
				gardenData += go.timer.ToString("F2") + ";";
			}
			g.InnerText = gardenData;


			XmlElement t = document.CreateElement("Trees");
			save.AppendChild(t);

			string treesData = string.Empty;
			bool first = true;
			// Only removed trees are recorded, as comma-separated ids: trees 4 and 9 give "4,9".
			// With no removed trees, the element stays empty.
			foreach(var tree in _location.trees) {
				if (!tree.removed)
					continue;
				treesData += (first ? string.Empty : ",") + tree.id.ToString();
				first = false;
			}

			if (treesData != string.Empty)
				t.InnerText = treesData;

			PlayerPrefs.SetString("Save" + saveNum.ToString(), document.OuterXml);
			PlayerPrefs.SetString("SavingTime" + saveNum.ToString(), timeStr);
		}

		/// <summary>
		/// Writes one entry per transform as "x:y:z:rx:ry:rz;": world position, then Euler angles,
		/// each with four decimals. Load reads these as six fields.
		/// </summary>
		private static void AddBuildingsData(Buildings.BuildingType type, List<Transform> tforms, XmlDocument doc, XmlElement element) {
			XmlElement bd = doc.CreateElement("Building");
			element.AppendChild(bd);
			bd.SetAttribute("type", ((int)type).ToString());
			
			string data = string.Empty;
			foreach(var tform in tforms) {
				data += tform.position.x.ToString("F4") + ":" + tform.position.y.ToString("F4") + ":" + tform.position.z.ToString("F4") + ":";
				data += tform.rotation.eulerAngles.x.ToString("F4") + ":" + tform.rotation.eulerAngles.y.ToString("F4") + ":" + tform.rotation.eulerAngles.z.ToString("F4") + ";";
			}
			bd.InnerText = data;
		}

/*==============LOAD===============*/
		public static void Load(int saveNum, LocationController _location, PlayerController player, Level _level, Building _building) {
			// Only slots 0 to 2 are read. Any other slot number, or a slot with nothing stored,
			// goes to LoadDefault.
			if (saveNum < 0 || saveNum > 2) {
				LoadDefault(player, _level);
				return;
			}
			string doc = PlayerPrefs.GetString("Save" + saveNum.ToString(), string.Empty);
			if (doc != string.Empty) {
				char[] delimiter = {';'};
				XmlDocument document = new XmlDocument();
				// A null resolver stops the parser from fetching external DTDs or entities named
				// in the stored text.
				document.XmlResolver = null;
				document.LoadXml(doc);
				

				string mapStr = document.SelectSingleNode("Save/Map").InnerText;
				mapUsed = mapStr != "notused";
				
				string posStr = document.SelectSingleNode("Save/Player/Position").InnerText;
				string rotStr = document.SelectSingleNode("Save/Player/Rotation").InnerText;
				string healthStr = document.SelectSingleNode("Save/Player/Health").InnerText;
				string satietyStr = document.SelectSingleNode("Save/Player/Satiety").InnerText;
				string oxygenStr = document.SelectSingleNode("Save/Player/Oxygen").InnerText;

				var posArr = posStr.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
				// RemoveEmptyEntries drops the empty strings that doubled or trailing separators
				// would leave, so the indexes line up with the three saved coordinates.
				player.transform.position = new Vector3(float.Parse(posArr[0]), float.Parse(posArr[1]), float.Parse(posArr[2]));

				var fpController = player.GetComponent<FirstPersonController>();
				fpController.SetYRotation(float.Parse(rotStr));

				// Converts the saved fraction back using the current maxHealth.
				player.Health = float.Parse(healthStr) * player.maxHealth;
				player.Satiety = float.Parse(satietyStr);
				player.Oxygen = float.Parse(oxygenStr);

				string daytimeStr = document.SelectSingleNode("Save/Daytime").InnerText;
				_level.dayTimer = _level.dayLength * float.Parse(daytimeStr);

				XmlNodeList items = document.SelectNodes("Save/Inventory/Item");
				foreach(XmlNode item in items) {
					string typeStr = item.Attributes["type"].InnerText;
					string pluralStr = item.Attributes["plural"].InnerText;
					string countStr = item.InnerText;
					// Each individual item element adds one item, and its count text is not read.
					// Plural items set their count directly from the text.
					if (pluralStr != "true") {
						var it = player.inventory.AddIndividualItem((Items.ItemType)(int.Parse(typeStr)));
						if (it.type == Items.ItemType.Torch) {
							var t = (TorchInventoryItem)it;
							if (t != null) {
								t.torchTimer = float.Parse(item.Attributes["value"].InnerText);
							}
						}
					}
					else {
						player.inventory.SetPluralItemCount((Items.ItemType)(int.Parse(typeStr)), int.Parse(countStr));
					}
				}

				char[] delimiter1 = {';'};
				char[] delimiter2 = {':'};

				XmlNodeList buildingsNodes = document.SelectNodes("Save/Buildings/Building");
				foreach(XmlNode node in buildingsNodes) {
					Buildings.BuildingType type = (Buildings.BuildingType)(int.Parse(node.Attributes["type"].InnerText));
					string data = node.InnerText;
					// Any type the switch does not list keeps these defaults, so it loads as a
					// floor.
					List<Transform> list = _building.floors;
					string path = "Buildings/Floor";
					switch(type) {
						case Buildings.BuildingType.Floor: list = _building.floors; path = "Buildings/Floor"; break;
						case Buildings.BuildingType.Wall: list = _building.walls; path = "Buildings/Wall"; break;
						case Buildings.BuildingType.WallWindow: list = _building.wallWindows; path = "Buildings/WallWindow"; break;
						case Buildings.BuildingType.WallDoor: list = _building.wallDoors; path = "Buildings/WallDoor"; break;
						case Buildings.BuildingType.Roof: list = _building.roofs; path = "Buildings/Roof"; break;
						case Buildings.BuildingType.Door: list = _building.doors; path = "Buildings/Door"; break;
					}
					

					var entries = data.Split(delimiter1, System.StringSplitOptions.RemoveEmptyEntries);
					// A Building element with no entries instantiates nothing.
					if (entries.Length > 0 && entries[0] != string.Empty) {
						foreach(var str in entries) {
							var arr = str.Split(delimiter2, System.StringSplitOptions.RemoveEmptyEntries);
							Vector3 pos = new Vector3(float.Parse(arr[0]), float.Parse(arr[1]), float.Parse(arr[2]));
							Vector3 rot = new Vector3(float.Parse(arr[3]), float.Parse(arr[4]), float.Parse(arr[5]));
							// A fresh prefab is loaded for each entry and added to the matching
							// Building list, so the next Save writes it again.
							var go = Object.Instantiate(Resources.Load<GameObject>(path));
							go.transform.position = pos;
							go.transform.eulerAngles = rot;
							list.Add(go.transform);
						}
					}
				}

				XmlNode bonfiresNodes = document.SelectSingleNode("Save/Bonfires");
				string bonfiresData = bonfiresNodes.InnerText;
				var entriesB = bonfiresData.Split(delimiter1, System.StringSplitOptions.RemoveEmptyEntries);
				if (entriesB.Length > 0 && entriesB[0] != string.Empty) {
					foreach(var str in entriesB) {
						var arr = str.Split(delimiter2, System.StringSplitOptions.RemoveEmptyEntries);
						Vector3 pos = new Vector3(float.Parse(arr[0]), float.Parse(arr[1]), float.Parse(arr[2]));
						Vector3 rot = new Vector3(float.Parse(arr[3]), float.Parse(arr[4]), float.Parse(arr[5]));
						float timer = float.Parse(arr[6]);
						float lifeTime = float.Parse(arr[7]);
						// The Bonfire prefab's component gets back its saved timer and lifeTime.
						var go = Object.Instantiate(Resources.Load<GameObject>("Buildings/Bonfire"));
							go.transform.position = pos;
							go.transform.eulerAngles = rot;
							var scr = go.GetComponent<Bonfire>();
							scr.lifeTime = lifeTime;
							scr.timer = timer;
							_building.bonfires.Add(go.transform);
					}
				}

				XmlNodeList gardenNodes = document.SelectNodes("Save/Gardens/Garden");

				foreach(XmlNode node in gardenNodes) {
					Garden.PlantType type = (Garden.PlantType)(int.Parse(node.Attributes["type"].InnerText));
					string data = node.InnerText;

					
					var entries = data.Split(delimiter1, System.StringSplitOptions.RemoveEmptyEntries);
					if (entries.Length > 0 && entries[0] != string.Empty) {
						foreach(var str in entries) {
							var arr = str.Split(delimiter2, System.StringSplitOptions.RemoveEmptyEntries);
							Vector3 pos = new Vector3(float.Parse(arr[0]), float.Parse(arr[1]), float.Parse(arr[2]));
							Vector3 rot = new Vector3(float.Parse(arr[3]), float.Parse(arr[4]), float.Parse(arr[5]));
							float timer = float.Parse(arr[6]);
							// The Garden component is added at run time, not read from the prefab.
							// Its Type and timer are set before Reset is called, and it joins
							// _building.gardens so Save picks it up.
							var go = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Buildings/Garden"), pos, Quaternion.Euler(rot));

							var scr = go.AddComponent<Garden>();
							_building.gardens.Add(scr);
							scr.Type = type;
							scr.timer = timer;
							scr.Reset();
							
						}
					}
				}

/*==========TREES============*/
				int[] treeStates = null;
				// Parses the comma-separated ids, then marks every tree whose id is listed as
				// removed. Trees not listed keep their current state. NeedUpdate runs once, and
				// only when at least one id was read.
				XmlNode treesNodes = document.SelectSingleNode("Save/Trees");
				var treesStr = treesNodes.InnerText;
				if (treesStr != string.Empty) {
					char[] delimiterT = {','};
					var e = treesStr.Split(delimiterT, System.StringSplitOptions.RemoveEmptyEntries);
					treeStates = new int[e.Length];
					for(int i = 0; i < e.Length; i++) treeStates[i] = int.Parse(e[i]);
				}

				if (treeStates != null) {
					foreach(var tree in _location.trees) {
						foreach(var treeNum in treeStates) {
							if (treeNum == tree.id) {
								tree.removed = true;
								break;
							}
						}
					}
					_location.NeedUpdate();
				}
				
				

				
			} 
			else {
				LoadDefault(player, _level);
			}
		}

		/// <summary>
		/// Used for a new game or a missing slot. It sets full health, satiety 1, oxygen 20, adds a
		/// Map and a Dagger, clears mapUsed and puts the day halfway through dayLength. Buildings
		/// and trees are left untouched.
		/// </summary>
		public static void LoadDefault(PlayerController player, Level _level) {
			player.Health = player.maxHealth;
			player.Satiety = 1;
			player.Oxygen = 20;
			player.inventory.AddIndividualItem(Items.ItemType.Map);
			player.inventory.AddIndividualItem(Items.ItemType.Dagger);

			mapUsed = false;
			_level.dayTimer = _level.dayLength * 0.50f;
		}
	}
}
