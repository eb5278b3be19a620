// Stand-in for the FPS controller asset's aiming and reload state (Ironsights).
using UnityEngine;

public class Ironsights : MonoBehaviour
{
	[HideInInspector]
	public bool reloading;
}
