/*
 * Hashes the zombie Animator parameter names once into static ints for the Animator setters, then
 * removes itself; the ints stay 0 until an instance has woken.
 */
using UnityEngine;

public class ZombieAnimStates : MonoBehaviour {
	
	public static int state;
	public static int attack;
	public static int attack_type;
	public static int reaction;
	public static int death;
	public static int ripoff;
	public static int action;
	
	// Use this for initialization
	void Awake () {
		state = Animator.StringToHash("state");
		attack = Animator.StringToHash("attack");
		attack_type = Animator.StringToHash("attack_type");
		reaction = Animator.StringToHash("reaction");
		death = Animator.StringToHash("death");
		ripoff = Animator.StringToHash("ripoff");
		action = Animator.StringToHash("action");
		
		Destroy(this);
	}
}
