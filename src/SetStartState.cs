using UnityEngine;

public class SetStartState : MonoBehaviour {

	public float state;

	// Use this for initialization
	void Start () {
		// Sets the "state" blend value once, when the object starts.
		GetComponent<Animator>().SetFloat("state", state);
	}
}
