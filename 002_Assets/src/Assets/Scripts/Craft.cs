/*
 * Defines the crafting recipes. Each CraftingItem pairs an output item type and count with a
 * category, a crafting time and a dictionary of ingredient type to quantity. Craft is a singleton
 * created on first access to Instance. Its constructor builds every recipe once and collects them
 * in craftingItemList in a fixed order. All callers share the same recipe objects, so a change
 * made to one recipe through any reference is seen everywhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Survival{
    /// <summary>
    /// One recipe. itemCount is how many of type one craft yields, and itemIngredients lists what
    /// it consumes.
    /// </summary>
    public class CraftingItem {
        /// <summary>
        /// Category for grouping recipes. Bonfire here is a category used by the grill recipes,
        /// separate from the Bonfire item type.
        /// </summary>
        public enum CraftingItemTypeList{
            Common,
            Weapon,
            Buildings,
            Farming,
            Bonfire
        }

        public Items.ItemType type;
        public CraftingItemTypeList list;
        /// <summary>
        /// Ingredient type to required amount; the constructor starts it empty and Craft fills it
        /// after construction.
        /// </summary>
        public Dictionary<Items.ItemType, int> itemIngredients;
        public int itemCount;
        /// <summary>
        /// Time a craft takes, in the same units for every recipe (6 for an axe, 1 for a single
        /// grill).
        /// </summary>
        public float makingTime;
        /// <summary>
        /// Stored exactly as passed; nothing in this file reads it.
        /// </summary>
        public bool plural;
        
        /// <summary>
        /// Sets every field except the ingredients, which callers add afterwards with
        /// itemIngredients.Add; adding the same type twice would throw.
        /// </summary>
        public CraftingItem(Items.ItemType _type, CraftingItemTypeList _list, int count, float _time, bool _plural){
            type = _type;
            list = _list;
            itemCount = count;
            makingTime = _time;
            itemIngredients = new Dictionary<Items.ItemType, int>();
            plural = _plural;
        }
    }


    public class Craft {

        private static Craft instance;

        /// <summary>
        /// Lazily builds the single Craft on first read; every later read returns that same
        /// instance.
        /// </summary>
        public static Craft Instance {
            get {
                if(instance == null){
                    instance = new Craft();
                }
                return instance;
            }
        }

        public CraftingItem hammer;
        public CraftingItem axe;
        public CraftingItem spear;
        public CraftingItem bow;
        public CraftingItem torch;

        public CraftingItem bonfire;

        public CraftingItem floor;
        public CraftingItem wall;
        public CraftingItem wallWindow;
        public CraftingItem wallDoor;
        public CraftingItem roof;
        public CraftingItem door;

        public CraftingItem pumpkinGarden;

        public CraftingItem oneGrill;
        public CraftingItem fiveGrill;
        
        public List<CraftingItem> craftingItemList;

        /// <summary>
        /// Builds each recipe, fills its ingredients, then registers it in craftingItemList; a
        /// recipe assigned to a field but not added to the list is not part of that list.
        /// </summary>
        public Craft()
        {
            hammer = new CraftingItem(Items.ItemType.Hammer, CraftingItem.CraftingItemTypeList.Weapon, 1, 6f, false);
            hammer.itemIngredients.Add(Items.ItemType.Wood, 1);
            hammer.itemIngredients.Add(Items.ItemType.Stone, 1);

            axe = new CraftingItem(Items.ItemType.Axe, CraftingItem.CraftingItemTypeList.Weapon, 1, 6f, false);
            axe.itemIngredients.Add(Items.ItemType.Wood, 1);
            axe.itemIngredients.Add(Items.ItemType.Stone, 1);

            spear = new CraftingItem(Items.ItemType.Spear, CraftingItem.CraftingItemTypeList.Weapon, 1, 8f, false);
            spear.itemIngredients.Add(Items.ItemType.Wood, 2);
            spear.itemIngredients.Add(Items.ItemType.Stone, 1);

            bow = new CraftingItem(Items.ItemType.Bow, CraftingItem.CraftingItemTypeList.Weapon, 1, 10f, false);
            bow.itemIngredients.Add(Items.ItemType.Wood, 4);


            // One wood yields four torches, unlike the other recipes here, which yield one each.
            torch = new CraftingItem(Items.ItemType.Torch, CraftingItem.CraftingItemTypeList.Common, 4, 2f, true);
            torch.itemIngredients.Add(Items.ItemType.Wood, 1);

            //Buildings

            bonfire = new CraftingItem(Items.ItemType.Bonfire, CraftingItem.CraftingItemTypeList.Common, 1, 4f, true);
            // The bonfire item is filed in the Common category; the Bonfire category is used only
            // by the grill recipes below.
            bonfire.itemIngredients.Add(Items.ItemType.Wood, 2);
            bonfire.itemIngredients.Add(Items.ItemType.Stone, 1);

            floor = new CraftingItem(Items.ItemType.Floor, CraftingItem.CraftingItemTypeList.Buildings, 1, 6f, true);
            floor.itemIngredients.Add(Items.ItemType.Stone, 4);

            wall = new CraftingItem(Items.ItemType.Wall, CraftingItem.CraftingItemTypeList.Buildings, 1, 4f, true);
            wall.itemIngredients.Add(Items.ItemType.Wood, 3);

            wallWindow = new CraftingItem(Items.ItemType.WallWindow, CraftingItem.CraftingItemTypeList.Buildings, 1, 4f, true);
            wallWindow.itemIngredients.Add(Items.ItemType.Wood, 3);


            wallDoor = new CraftingItem(Items.ItemType.WallDoor, CraftingItem.CraftingItemTypeList.Buildings, 1, 4f, true);
            wallDoor.itemIngredients.Add(Items.ItemType.Wood, 2);

            roof = new CraftingItem(Items.ItemType.Roof, CraftingItem.CraftingItemTypeList.Buildings, 1, 4f, true);
            roof.itemIngredients.Add(Items.ItemType.Wood, 2);
            roof.itemIngredients.Add(Items.ItemType.Leaf, 6);

            door = new CraftingItem(Items.ItemType.Door, CraftingItem.CraftingItemTypeList.Buildings, 1, 4f, true);
            door.itemIngredients.Add(Items.ItemType.Wood, 2);

            //Farming

            pumpkinGarden = new CraftingItem(Items.ItemType.PumpkinGarden, CraftingItem.CraftingItemTypeList.Farming, 1, 4f, true);
            pumpkinGarden.itemIngredients.Add(Items.ItemType.Wood, 4);
            pumpkinGarden.itemIngredients.Add(Items.ItemType.Leaf, 4);
            
            // Grill from one meat: 1 meat gives 1 grill in 1 time unit.
            oneGrill = new CraftingItem(Items.ItemType.Grill, CraftingItem.CraftingItemTypeList.Bonfire, 1, 1f, true);
            oneGrill.itemIngredients.Add(Items.ItemType.Meat, 1);

            // Same output type as oneGrill in bulk: 5 meat gives 5 grills in 3 units instead of 5,
            // so the type Grill appears twice in craftingItemList.
            fiveGrill = new CraftingItem(Items.ItemType.Grill, CraftingItem.CraftingItemTypeList.Bonfire, 5, 3f, true);
            fiveGrill.itemIngredients.Add(Items.ItemType.Meat, 5);


            // Order of insertion is the order of the list: weapons and torch first, then bonfire,
            // buildings, garden and the two grill recipes.
            craftingItemList = new List<CraftingItem>();
            craftingItemList.Add(hammer);
            craftingItemList.Add(axe);
            craftingItemList.Add(spear);
            craftingItemList.Add(bow);
            craftingItemList.Add(torch);
            craftingItemList.Add(bonfire);
            craftingItemList.Add(floor);
            craftingItemList.Add(wall);
            craftingItemList.Add(wallWindow);
            craftingItemList.Add(wallDoor);
            craftingItemList.Add(roof);
            craftingItemList.Add(door);
            craftingItemList.Add(pumpkinGarden);
            craftingItemList.Add(oneGrill);
            craftingItemList.Add(fiveGrill);
        }
    }
}
