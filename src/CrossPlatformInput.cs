/*
 * Detects touch events on GUI objects by turning each touch's screen position into a world point
 * through a GUI camera and testing it against the object's renderer or 2D collider bounds. The
 * four public queries share one private dispatcher that maps the event kind to touch phases. The
 * camera is found lazily on the first hit test (a camera tagged "GUICamera", else Camera.main) and
 * cached in static state unless SetGUICamera supplied one first. Only touches are examined, so
 * with no touches every query returns false. ExtensionMethods adds hex and vector conversions for
 * colors.
 */
using UnityEngine;

public class CrossPlatformInput {
		/// <summary>
		/// Static scratch values shared by every call and overwritten on each one.
		/// </summary>
		private static Vector3 inputPosition;
		private static bool isEventOn;
		private static bool isInputOnObject;
		private static Camera guiCam;

		public static void SetGUICamera(Camera c) {
				guiCam = c;
		}

		/// <summary>
		/// Canceled means a finger held or moving while outside the object, e.g. a press that has
		/// been dragged off a button.
		/// </summary>
		public static bool IsObjectClickedCanceled (GameObject gameObject, bool isRenderer = true) {
				return IsClickEventTriggeredOnObject(gameObject, InputEvent.Canceled, isRenderer);
		}

		public static bool IsObjectClickedDown (GameObject gameObject, bool isRenderer = true) {
				return IsClickEventTriggeredOnObject(gameObject, InputEvent.Down, isRenderer);
		}

		public static bool IsObjectClickedUp (GameObject gameObject, bool isRenderer = true) {
				return IsClickEventTriggeredOnObject(gameObject, InputEvent.Up, isRenderer);
		}

		public static bool IsObjectClicked (GameObject gameObject, bool isRenderer = true) {
				return IsClickEventTriggeredOnObject(gameObject, InputEvent.On, isRenderer);
		}

		private static bool IsClickEventTriggeredOnObject (GameObject gameObject, InputEvent inputEvent, bool isRenderer) {
				if (Input.touchCount > 0) {
						bool res = false;
						for (int i = 0; i < Input.touchCount; i++)
						{
								// Reset per touch so an earlier touch's phase never carries over.
								isEventOn = false;
								switch (inputEvent) {
								case InputEvent.Down:
										isEventOn = Input.touches[i].phase == TouchPhase.Began;
										break;
								case InputEvent.Up:
										isEventOn = Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled;
										break;
								case InputEvent.On:
										isEventOn = Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved;
										break;
								case InputEvent.Canceled:
										isEventOn = Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved;
										break;
								default:
										break;
								}
								// Canceled inverts the hit test. The loop stops at the first touch
								// that qualifies, so with one finger on the object and another off
								// it, both On and Canceled return true.
								if (inputEvent == InputEvent.Canceled) {
										if (isEventOn && !IsInputOnObject(gameObject, Input.touches[i].position, isRenderer)) {
												res = true;
												break;
										}
								} else {
										if (isEventOn && IsInputOnObject(gameObject, Input.touches[i].position, isRenderer)) {
												res = true;
												break;
										}
								}
						}
						return res;
				}
				return false;
		}

		/// <summary>
		/// The inputPosition parameter shadows the static field, hence the class-qualified writes
		/// below.
		/// </summary>
		private static bool IsInputOnObject (GameObject gameObject, Vector3 inputPosition, bool isRenderer) {
				if (guiCam == null) {
						foreach (Camera c in Camera.allCameras){
								if(c.CompareTag("GUICamera")){
										guiCam = c;
										break;
								}
						}
						if( guiCam == null) {
								guiCam = Camera.main;
						}
				}
				CrossPlatformInput.inputPosition = guiCam.ScreenToWorldPoint (inputPosition);
				// The z is forced to the object's own depth so Bounds.Contains compares only x and
				// y in the object's plane.
				CrossPlatformInput.inputPosition.z = gameObject.transform.position.z;
				if (isRenderer) {
						// An inactive object never counts as hit, even when the point lies inside
						// its bounds.
						return gameObject.renderer.bounds.Contains (CrossPlatformInput.inputPosition) && gameObject.activeSelf;
				} else {
						return gameObject.collider2D.bounds.Contains (CrossPlatformInput.inputPosition) && gameObject.activeSelf;
				}
		}
}

public static class ExtensionMethods {
		/// <summary>
		/// Alpha is dropped; the result is six upper-case hex digits RRGGBB, e.g. pure red gives
		/// "FF0000".
		/// </summary>
		public static string ToHex( this Color color ) {
				Color32 color32 = color;
				return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
		}

		/// <summary>
		/// Expects at least six hex digits with no prefix; a shorter string makes Substring throw.
		/// Alpha is always 255.
		/// </summary>
		public static Color ToColor(this string hex) {
				var r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
				var g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
				var b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
				return new Color32( r,g,b, 255 );
		}

		/// <summary>
		/// Each component is taken modulo 256 and then cast, e.g. x = 300 gives 44; any fraction is
		/// dropped by the cast.
		/// </summary>
		public static Color ToColor(this Vector3 v) {
				return new Color32(
						(byte)( v.x % 256 ),
						(byte)( v.y % 256 ),
						(byte)( v.z % 256 ),
						255
						);
		}
}
