using UnityEngine;

public class ShurikenAutoDestruct : MonoBehaviour {


	private ParticleSystem ps;
	// Use this for initialization
	public void Start () {
		
		ps = GetComponent<ParticleSystem>();
	
	}
	
	// Update is called once per frame
	public void Update () {
		
		// Destroys the object once the system and its children have no live particles. Without a
		// ParticleSystem the object is never destroyed.
		if(ps && !ps.IsAlive()){
			Destroy(gameObject);
		}
	}
}
