/*
 * Holds a name and item-type counts; Animal adds one to a dead body as a meat pile.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Survival{
    public class Container : MonoBehaviour {
        public new string name;
        public Dictionary<Items.ItemType, int> dictionary;
    }
}
