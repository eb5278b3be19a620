using UnityEngine;

/// <summary>
/// The fade to black at the player's death, enabled by the player and ended by DestroyFade on a
/// revive. It runs on real time, since the end screen stops the clock.
/// </summary>
public class LevelLoadFade : MonoBehaviour {

	public static LevelLoadFade me;
	public Texture2D fadeTexture;
	public float fadeLength;
	private float alpha;

	void Awake(){
		me = this;
	}

	void OnEnable(){
		alpha = 0.0f;
	}

	void Update(){
		alpha = Mathf.Min(1.0f, alpha + Time.unscaledDeltaTime / fadeLength);
	}

	void OnGUI(){
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
		GUI.color = Color.white;
	}

	public void DestroyFade(){
		enabled = false;
	}
}
