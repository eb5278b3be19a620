/*
 * Draws an in-game debug console with the immediate-mode GUI. A button or the backquote key
 * toggles it, typed lines are submitted with Return or the Enter button, and Log appends text to a
 * buffer trimmed to its last 10,000 characters. The static methods all go through the instance
 * that Awake stores in me, so they need that component to have woken first. Command only echoes
 * its input back through Log.
 */
using UnityEngine;
namespace Mivalix {
		public class GameConsole: MonoBehaviour {

				public bool isConsoleEnabled;
				[HideInInspector]
				public bool isConsoleOn;
				[HideInInspector]
				public string consoleContents = string.Empty;
				[HideInInspector]
				public bool isFPSOn = true;
				private string consoleInput = string.Empty;
				private Event e;

				/// <summary>
				/// Sizes come from the screen size when the component is created and are not
				/// recomputed afterwards.
				/// </summary>
				private Rect consoleRect = new Rect( 0, 0, Screen.width, Screen.height*0.3f );
				private Rect consoleInputRect = new Rect( 0, Screen.height*0.3f, Screen.width*0.9f, Screen.height*0.1f );
				private Rect enterRect = new Rect( Screen.width*0.9f, Screen.height*0.3f, Screen.width*0.1f, Screen.height*0.1f );
				private Rect consoleButtonRect = new Rect(Screen.width*0.9f, 0, Screen.width*0.1f, Screen.height*0.1f);

				public static GameConsole me;

				void Awake() {
						me = this;
				}

				void Update(){
						if (isConsoleEnabled) {
								if (Input.GetKeyDown(KeyCode.BackQuote)) {
										ToggleConsole();
								}
						}
				}

				void OnGUI() {
						// These settings change the shared GUI skin on every OnGUI call, so all
						// GUI drawn with that skin gets the same font size.
						GUI.skin.label.fontSize = 24;
						GUI.skin.textArea.fontSize = 24;
						GUI.skin.textField.fontSize = 24;
						GUI.skin.box.fontSize = 24;
						GUI.skin.button.fontSize = 24;
						GUI.skin.textArea.alignment = TextAnchor.LowerLeft;
						if (isConsoleEnabled) {
								if (GUI.Button (consoleButtonRect, "Toggle Console")) {
										isConsoleOn = !isConsoleOn;
								}
						}

						if (isConsoleOn) {
								e = Event.current;
								if(e.type == EventType.KeyDown) {
										if(e.keyCode == KeyCode.Return) {
												// Return with an empty field is ignored, while the
												// Enter button below submits even an empty line.
												if(consoleInput != string.Empty) {
														Command(consoleInput);
														consoleInput = string.Empty;
												}
										}
								}
								if(GUI.Button(enterRect, "Enter")) {
										Command(consoleInput);
										consoleInput = string.Empty;
								}
								// The value TextArea returns is discarded, so edits typed into the
								// log area are lost on the next frame.
								GUI.TextArea(consoleRect, me.consoleContents);
								consoleInput = GUI.TextField(consoleInputRect, consoleInput);
						}
				}

				public static void ToggleConsole () {
						me.isConsoleOn = !me.isConsoleOn;
				}

				public static void ToggleConsole (bool isOn) {
						me.isConsoleOn = isOn;
				}

				public static void Log (object message) {
						// Nothing is logged while isConsoleEnabled is false, but ToggleConsole can
						// still open the console.
						if (me.isConsoleEnabled) {
								me.consoleContents += "\n" + message.ToString();
								// Keeps only the tail: at 10,050 characters the first 50 are
								// dropped.
								me.consoleContents = me.consoleContents.Substring(Mathf.Max(0, me.consoleContents.Length - 10000));
						}
				}

				public static void Command(string command) {
						Log(command);
				}
		}

		/// <summary>
		/// Forwards to GameConsole.Log, so it has the same reliance on me.
		/// </summary>
		class Console
		{
				public static void Log(object message)
				{
						GameConsole.Log(message);
				}
		}
}
