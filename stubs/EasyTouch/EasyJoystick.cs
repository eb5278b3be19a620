// Stand-in for EasyTouch's on-screen joystick (EasyJoystick).
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
	public bool enable = true;
}
