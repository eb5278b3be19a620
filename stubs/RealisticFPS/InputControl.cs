// Stand-in for the FPS controller asset's input reader (InputControl).
using UnityEngine;

public class InputControl : MonoBehaviour
{
	[HideInInspector]
	public float moveX;
	[HideInInspector]
	public float moveY;

	void Update()
	{
		moveX = Axis(KeyCode.D, KeyCode.A);
		moveY = Axis(KeyCode.W, KeyCode.S);
	}

	static float Axis(KeyCode plus, KeyCode minus)
	{
		return (Input.GetKey(plus) ? 1f : 0f) - (Input.GetKey(minus) ? 1f : 0f);
	}

	// The position is in screen pixels from the bottom; the rect in GUI pixels from the top.
	public static bool IsInRect(Vector3 position, Rect rect)
	{
		return rect.Contains(new Vector2(position.x, Screen.height - position.y));
	}
}
