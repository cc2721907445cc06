// Stand-in for the EasyTouch joystick from the Asset Store: only a field type of Game here.
using UnityEngine;

public class EasyJoystick : MonoBehaviour {
}
