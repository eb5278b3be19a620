/*
 * Converts the SWAT animator parameter names into hash IDs stored in static fields, then removes
 * the component. Until this Awake runs, every ID is 0.
 */
using UnityEngine;

public class SWATAnimStates : MonoBehaviour {
	
	public static int state;
	public static int death;
	
	public static int rifle_fire;
	public static int reaction;
	
	public static int vx;
	public static int vy;
	
	public static int aim;
	public static int reload;
	
	// Use this for initialization
	void Awake () {
		state = Animator.StringToHash("state");
		
		rifle_fire = Animator.StringToHash("rifle_fire");
		reaction = Animator.StringToHash("reaction");
		
		death = Animator.StringToHash("death");
		
		vx = Animator.StringToHash("vx");
		vy = Animator.StringToHash("vy");
		
		aim = Animator.StringToHash("aim");
		reload = Animator.StringToHash("reload");
		
		Destroy(this);
	}
}
