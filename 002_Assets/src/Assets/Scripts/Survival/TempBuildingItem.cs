/*
 * Component that holds a name string and an array of Renderers, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival {
	public class TempBuildingItem : MonoBehaviour {
		public string name;
		public Renderer[] renderers;
	}
}
