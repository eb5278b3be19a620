// Stand-in for the FPS controller asset's mouse look (SmoothMouseLook).
using UnityEngine;

public class SmoothMouseLook : MonoBehaviour
{
	private float rotationX;
	private float rotationY;
	private Quaternion originalRotation;

	void Start()
	{
		CorrectLook();
	}

	void Update()
	{
		float sensitivity = PlayerPrefs.GetFloat(Strings.OptSensitivity, Constants.DefaultSensitivitySetting);
		rotationX += Input.GetAxis("Mouse X") * sensitivity;
		rotationY += Input.GetAxis("Mouse Y") * sensitivity;
		transform.localRotation = originalRotation * Quaternion.AngleAxis(rotationX, Vector3.up) * Quaternion.AngleAxis(rotationY, -Vector3.right);
	}

	// Looks from the transform's present rotation, after the player was placed somewhere.
	public void CorrectLook()
	{
		originalRotation = transform.localRotation;
		rotationX = 0f;
		rotationY = 0f;
	}
}
