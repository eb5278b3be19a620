// Stand-in for EasyTouch's on-screen button (EasyButton): a press reaches the handlers the scene gives it
// only while the button is enabled.
using System;
using UnityEngine;

public class EasyButton : MonoBehaviour
{
	public bool enable = true;
	public Action onDown;
	public Action onUp;

	private bool held;
	private float releaseAt;

	// The host's finger: down now, up after the given seconds of frames (a tap: the next frame).
	public void Press(float seconds = 0f)
	{
		if(!enable)
		{
			return;
		}
		held = true;
		releaseAt = Time.realtimeSinceStartup + seconds;
		if(onDown != null)
		{
			onDown();
		}
	}

	void Update()
	{
		if(held && (!enable || Time.realtimeSinceStartup >= releaseAt))
		{
			held = false;
			if(onUp != null)
			{
				onUp();
			}
		}
	}
}
