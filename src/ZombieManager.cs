using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A zombie's own mind, run by whoever owns it (single player or the master): it walks to the
/// nearest barrier, breaks it, then walks to the nearest player and attacks. Attacks land through
/// the animation events that NetworkZombie receives.
/// </summary>
public class ZombieManager : MonoBehaviour {

	public delegate void ZombieDeathHandler(Vector3 position);
	public event ZombieDeathHandler OnZombieDeath;

	[HideInInspector]
	public float health;
	[HideInInspector]
	public ZombieState zombieState;

	private NetworkZombie networkZombie;
	private NavMeshAgent agent;
	private Animator animator;
	private BarrierManager barrier;
	private BarrierManager breakArea;
	private Transform target;
	private float nextLocationCheck;
	private float nextAttack;

	void Awake(){
		networkZombie = GetComponent<NetworkZombie>();
		agent = GetComponent<NavMeshAgent>();
		animator = GetComponent<Animator>();
	}

	// spawn is a ZombieSpawn value; origin is the animator's action, 1 for climb points, 0 for the
	// ground and -1 for jump points.
	public void StartZombie(float health, int spawn, bool isBoss, bool scream, int origin){
		this.health = (isBoss) ? health * Constants.BossHealthMultiplier : health;
		// A crawler moves on a negative state, which is how a clone recognises one.
		animator.SetFloat(ZombieAnimStates.state, ((ZombieSpawn)spawn == ZombieSpawn.Crawler) ? -1.0f : 1.0f);
		animator.SetInteger(ZombieAnimStates.action, origin);
		zombieState = ZombieState.Walking;
		if(scream)
			networkZombie.PlaySoundFX(ZombieSoundFX.Screaming);
		
		//head for the nearest barrier
		float nearest = float.MaxValue;
		foreach(BarrierManager b in FindObjectsOfType<BarrierManager>()){
			float distance = Vector3.Distance(transform.position, b.transform.position);
			if(distance < nearest){
				nearest = distance;
				barrier = b;
			}
		}
		if(barrier != null)
			agent.SetDestination(barrier.transform.position);
	}

	void Update(){
		if(zombieState == ZombieState.Breaking){
			if(barrier.isDown)
				StopBreaking();
		}
		else if(zombieState != ZombieState.Dead){
			ChasePlayer();
		}
	}

	void OnTriggerEnter(Collider c){
		if(c.CompareTag(Strings.TagBreakTrigger)){
			breakArea = c.GetComponent<TriggerManager>().barrierManager;
			if(zombieState == ZombieState.Walking && barrier != null){
				// A barrier that is already down lets the zombie through.
				if(breakArea.isDown){
					barrier = null;
					return;
				}
				barrier = breakArea;
				zombieState = ZombieState.Breaking;
				agent.Stop();
				animator.SetBool(ZombieAnimStates.attack, true);
			}
		}
	}

	void OnTriggerExit(Collider c){
		if(c.CompareTag(Strings.TagBreakTrigger))
			breakArea = null;
	}

	void StopBreaking(){
		barrier = null;
		zombieState = ZombieState.Walking;
		animator.SetBool(ZombieAnimStates.attack, false);
	}

	void ChasePlayer(){
		// The players are looked up every PlayerLocationCheckTimeout seconds, not every frame.
		if(Time.time >= nextLocationCheck){
			nextLocationCheck = Time.time + Constants.PlayerLocationCheckTimeout;
			target = NearestPlayer();
		}
		if(target != null && Vector3.Distance(transform.position, target.position) <= agent.stoppingDistance){
			zombieState = ZombieState.Attacking;
			agent.Stop();
			// A new attack is chosen every ZombieAttackTimeout seconds; its animation event hurts.
			if(Time.time >= nextAttack){
				nextAttack = Time.time + Constants.ZombieAttackTimeout;
				animator.SetBool(ZombieAnimStates.attack, true);
				animator.SetInteger(ZombieAnimStates.attack_type, Random.Range(0, 3));
			}
		}
		else{
			// On the way the barrier comes first, once passed the player.
			zombieState = ZombieState.Walking;
			animator.SetBool(ZombieAnimStates.attack, false);
			if(barrier != null)
				agent.SetDestination(barrier.transform.position);
			else if(target != null)
				agent.SetDestination(target.position);
		}
	}

	Transform NearestPlayer(){
		List<Transform> players = LevelManager.me.activePlayers;
		if(LevelManager.me.isSinglePlayer){
			players = new List<Transform>();
			if(LevelManager.me.fpsPlayer.hitPoints > 0)
				players.Add(LevelManager.me.fpsPlayer.transform);
		}
		Transform nearestPlayer = null;
		float nearest = float.MaxValue;
		foreach(Transform p in players){
			float distance = Vector3.Distance(transform.position, p.position);
			if(distance < nearest){
				nearest = distance;
				nearestPlayer = p;
			}
		}
		return nearestPlayer;
	}

	public void ApplyDamageToMe(ZombieCollisionInfo collisionInfo, int whoHit){
		if(zombieState == ZombieState.Dead)
			return;
		
		health -= collisionInfo.damage;
		bool killed = health <= 0;
		LevelManager.me.AddScore(whoHit, collisionInfo.damage * Constants.ZombieDamageScore, killed);
		
		if(killed){
			// A body leaves no trigger, so the barrier is told the zombie has gone.
			if(breakArea != null)
				breakArea.ToggleBreakArea(false);
			zombieState = ZombieState.Dead;
			agent.Stop();
			if(OnZombieDeath != null)
				OnZombieDeath(transform.position);
			
			// A shot with force throws a ragdoll, anything else plays the death animation.
			RagdollData ragdollData = new RagdollData();
			ragdollData.limb = collisionInfo.limb;
			ragdollData.direction = collisionInfo.direction;
			ragdollData.force = collisionInfo.force;
			ragdollData.dieStyle = (collisionInfo.force > 0) ? 1 : 0;
			networkZombie.SendMessage("KillMySelf", ragdollData);
		}
	}

	public void DamageBarrier(){
		if(zombieState == ZombieState.Breaking)
			barrier.ApplyDamage(Random.Range(Constants.ZombieBarrierDamageMin, Constants.ZombieBarrierDamageMax));
	}
}
