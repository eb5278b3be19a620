/*
 * Networked zombie. Create spawns it through PhotonNetwork.Instantiate and stores the prefab name
 * as instantiation data so it can be recreated later. The owning client runs ZombieManager and the
 * nav agent, and streams pose, animator parameters, health, speed and AI state. Remote copies
 * strip the AI and smooth toward the streamed values. Damage from any client is routed to the
 * master through DoDamage. The master broadcasts deaths through KillSelf. When the master changes,
 * every copy is network-destroyed, and the new master first rebuilds each zombie from the last
 * state it received.
 */
using UnityEngine;

public class NetworkZombie : Photon.MonoBehaviour {
	
	public static bool stopOnDebug = false;
	
	/*
	 *	 
	 *	Create zombie
	 * 
	 */
	
	static public GameObject Create(string zombieType, Vector3 position, Quaternion rotation)
	{
		// Uses group 0, and instantiation data holding only the prefab name, which CloneGameObject
		// reads back from index 0.
		return(PhotonNetwork.Instantiate(
			zombieType,
			position,
			rotation,
			0,
			new object[] {
				zombieType
			}));
	}
	
	//	VAR
	
	public ZombieManager zombieManager;
	
	public GameObject blood;
	
	public GameObject deathPrefab;
	
	public AudioClip[] attackClips;
	public AudioClip[] deathClips;
	public AudioClip[] growlingClips;
	public AudioClip[] screamingClips;
	public AudioClip[] headshotClips;
	
	public float minAttackDamage;
	public float maxAttackDamage;
	
	public Transform rightHand;
	public Transform leftHand;
	public Transform head;
	
	AudioSource zombieAS;
	
	Vector3 correctPlayerPos = Vector3.zero;
	Quaternion correctPlayerRot = Quaternion.identity;
	
	Transform t;
	
	Animator animator;
	ZombieState zombieState;
	
	/// <summary>
	/// Set once a stream update has been received. CloneGameObject rebuilds only zombies that have
	/// this set.
	/// </summary>
	bool inited;
	
	float health;
	/// <summary>
	/// state eases toward the received toState each frame on remote copies.
	/// </summary>
	float state;
	float toState;
	
	/// <summary>
	/// The last received action value. It sets the reaction argument and the layer-2 start time
	/// when cloning.
	/// </summary>
	int toAction;
	
	/// <summary>
	/// Minimum gap in seconds between blood effects. lastBlood and lastRemoteBlood each use it
	/// separately.
	/// </summary>
	float nextBlood = 0.15f;
	bool dying;
	
	float lastBlood;
	float lastRemoteBlood;
	/// <summary>
	/// Time of the last received update. After 1.5 s without one, the remote animator is frozen.
	/// </summary>
	float lastMessage;
	
	float nextGrowling;
	
	Collider[] zombieHits;
	
	
	void Awake()
	{
		t = transform;
		zombieAS = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();
		
		if(!photonView.isMine) {
			animator.StopPlayback();
		}
		
		if(!LevelManager.me.isSinglePlayer)
		{
			gameObject.name += photonView.viewID;
			
			if(!photonView.isMine)
			{
				// Remote copies lose the nav agent and ZombieManager, so movement and AI run only
				// on the owner.
				DestroyImmediate(gameObject.GetComponent<NavMeshAgent>());
				DestroyImmediate(gameObject.GetComponent<ZombieManager>());
			}
		}
		else
		{
			DestroyImmediate(GetComponent<PhotonView>());
		}
		
		correctPlayerPos = t.position;
		correctPlayerRot = t.rotation;
	}
	
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Once dying, the zombie neither writes nor reads, so the pose and animator stay as the
		// death logic left them.
		if(!dying)
		{
			// Thirteen values are written. The reader must consume the same thirteen in the same
			// order, including the final time value, which it reads and discards.
			if (stream.isWriting)
			{
				stream.SendNext(t.position);
				stream.SendNext(t.rotation);
				
				stream.SendNext(animator.GetFloat(ZombieAnimStates.state));
				
				stream.SendNext(animator.GetBool(ZombieAnimStates.attack));
				stream.SendNext(animator.GetInteger(ZombieAnimStates.attack_type));
				stream.SendNext(animator.GetBool(ZombieAnimStates.reaction));
				stream.SendNext(animator.GetBool(ZombieAnimStates.death));
				stream.SendNext(animator.GetBool(ZombieAnimStates.ripoff));
				stream.SendNext(animator.GetInteger(ZombieAnimStates.action));
				
				stream.SendNext(zombieManager.health);
				
				stream.SendNext(animator.speed);
				
				stream.SendNext((int)(zombieManager.zombieState));
				stream.SendNext((int)(Time.time));
			}
			else if(gameObject != null)
			{
				if(gameObject.activeSelf)
				{
					inited = true;
					
					lastMessage = Time.time;
					
					correctPlayerPos = (Vector3)stream.ReceiveNext();
					correctPlayerRot = (Quaternion)stream.ReceiveNext();
					
					toState = (float)stream.ReceiveNext();
					
					animator.SetBool(ZombieAnimStates.attack, (bool)stream.ReceiveNext());
					animator.SetInteger(ZombieAnimStates.attack_type, (int)stream.ReceiveNext());
					animator.SetBool(ZombieAnimStates.reaction, (bool)stream.ReceiveNext());
					
					bool death = (bool)stream.ReceiveNext();
					// Death is only ever set true from the stream and is never cleared back.
					if(death)
						animator.SetBool(ZombieAnimStates.death, death);
					
					animator.SetBool(ZombieAnimStates.ripoff, (bool)stream.ReceiveNext());
					toAction = (int)stream.ReceiveNext();
					animator.SetInteger(ZombieAnimStates.action, toAction);
					health = (float)stream.ReceiveNext();
					
					float speed = (float)stream.ReceiveNext();
					
					animator.speed = speed;
					
					// A speed below 1 enables gravity, and a speed of exactly 1 makes the body
					// kinematic. A speed above 1 leaves both off.
					rigidbody.useGravity = speed < 1f;
					rigidbody.isKinematic = speed == 1f;
					
					zombieState = (ZombieState)((int)stream.ReceiveNext());
					stream.ReceiveNext();
				}
			}
		}
	}
	
	void Update()
	{
		// A ragdolled zombie on a client keeps only this script and its PhotonView until the
		// network destroy arrives.
		if(animator == null)
			return;
		
		if(!LevelManager.me.isSinglePlayer && !photonView.isMine)
		{
			t.position = Vector3.Lerp(t.position, correctPlayerPos, Time.deltaTime * 10);
			t.rotation = Quaternion.Slerp(t.rotation, correctPlayerRot, Time.deltaTime * 10);
			
			state = Mathf.Lerp(state, toState, Time.deltaTime * 10);
			animator.SetFloat(ZombieAnimStates.state, state);
			
			if(Time.time > lastMessage + 1.5f)
				animator.speed = 0;
			
			if(dying)
				animator.speed = 1f;
		}
		
		// Ambient growling plays only on non-master clients in multiplayer, while Walking and
		// silent. The next growl is scheduled 4 to 7 seconds later.
		if(!LevelManager.me.isSinglePlayer && !LevelManager.me.IsMasterClient() && zombieState == ZombieState.Walking && !zombieAS.isPlaying && Time.time > nextGrowling)
		{
			nextGrowling = Time.time + Random.Range(4f, 7f);
			PlaySoundFX(ZombieSoundFX.Growling);
		}
	}
	
	/// <summary>
	/// Picks a random clip from the requested category and plays it on the zombie's source.
	/// Headshot instead plays a one-shot 2 units above the zombie and returns. SingleScream always
	/// uses screamingClips[3], so that array needs at least four entries.
	/// </summary>
	public void PlaySoundFX(ZombieSoundFX sfx)
	{
		AudioClip audioClip = null;
		switch(sfx)
		{
			case ZombieSoundFX.Attack:
				audioClip = attackClips[Random.Range(0, attackClips.Length)];
				break;
			case ZombieSoundFX.Death:
				audioClip = deathClips[Random.Range(0, deathClips.Length)];
				break;
			case ZombieSoundFX.Growling:
				audioClip = growlingClips[Random.Range(0, growlingClips.Length)];
				break;
			case ZombieSoundFX.Screaming:
				audioClip = screamingClips[Random.Range(0, screamingClips.Length)];
				break;
			case ZombieSoundFX.Headshot:
				AudioSource.PlayClipAtPoint(headshotClips[Random.Range(0, headshotClips.Length)], transform.position + Vector3.up * 2);
				return;
			case ZombieSoundFX.SingleScream:
				audioClip = screamingClips[3];
				break;
		}
		zombieAS.clip = audioClip;
		zombieAS.Play();
	}
	
	[RPC]
	public void DoDamage(float damage, string tag, Vector3 point, int whoHit, Vector3 direction, string limb, int force)
	{
		ZombieCollisionInfo collisionInfo = new ZombieCollisionInfo();
		collisionInfo.damage = damage;
		collisionInfo.hitAreaName = tag;
		collisionInfo.hitPoint = point;
		// The attacker reaches ZombieManager as the whoHit player ID, not as an object.
		collisionInfo.whoHit = null;
		collisionInfo.direction = direction;
		collisionInfo.limb = limb;
		collisionInfo.force = force;
		
		zombieManager.ApplyDamageToMe(collisionInfo, whoHit);
	}
	
	[RPC]
	public void InstantiateBlood(Vector3 point, bool isHeadshot)
	{
		if(Time.time > lastBlood + nextBlood)
		{
			lastBlood = Time.time;
			
			// Each blood effect is destroyed after 2 seconds.
			Destroy(Instantiate(
				blood,
				point,
				Quaternion.identity) as GameObject, 2);
		
			if(isHeadshot)
				PlaySoundFX(ZombieSoundFX.Headshot);
		}
	}
	
	public void ApplyDamage(ZombieCollisionInfo collisionInfo)
	{
		// Blood shows locally at once. A hit area tagged BodyPartHead counts as a headshot.
		InstantiateBlood(collisionInfo.hitPoint, collisionInfo.hitAreaName == "BodyPartHead");
		
		if(LevelManager.me.isSinglePlayer) {
			zombieManager.ApplyDamageToMe(collisionInfo, -1);
		} else {
			// In multiplayer the attacker is identified by the owner ID of whoHit's PhotonView, so
			// whoHit must carry one. The master applies the damage directly, and other clients
			// send it to the master.
			if(LevelManager.me.IsMasterClient())
				DoDamage(collisionInfo.damage, collisionInfo.hitAreaName, collisionInfo.hitPoint, collisionInfo.whoHit.GetComponent<PhotonView>().ownerId, collisionInfo.direction, collisionInfo.limb, collisionInfo.force);
			else
				photonView.RPC("DoDamage",
						PhotonPlayer.Find(LevelManager.me.master),
						collisionInfo.damage, collisionInfo.hitAreaName, collisionInfo.hitPoint, collisionInfo.whoHit.GetComponent<PhotonView>().ownerId, collisionInfo.direction, collisionInfo.limb, collisionInfo.force);
			
			// A separate throttle limits how often blood is broadcast to the other clients.
			if(Time.time > lastRemoteBlood + nextBlood) {
				lastRemoteBlood = Time.time;
				
				photonView.RPC("InstantiateBlood",
						PhotonTargets.Others,
						collisionInfo.hitPoint, collisionInfo.hitAreaName == "BodyPartHead");
			}
		}
	}
	
	public void AttackPlayer(int attackType)
	{
		switch((AttackType)attackType)
		{
			// Each attack checks a 1.5-unit sphere around the attacking hand or head, against
			// layer 11 only.
			case AttackType.LeftHand: zombieHits = Physics.OverlapSphere(leftHand.position, 1.5f, 1 << 11); break;
			case AttackType.RightHand: zombieHits = Physics.OverlapSphere(rightHand.position, 1.5f, 1 << 11); break;
			case AttackType.Bite: zombieHits = Physics.OverlapSphere(head.position, 1.5f, 1 << 11); break;
		}
		
		// Only the first overlapping collider is considered, and only if it has an FPSPlayer.
		if(zombieHits.Length > 0 && zombieHits[0].GetComponent<FPSPlayer>() != null) {
			// Notifies the player's root object of the hit, for example NetworkSWAT.GetDamage,
			// without requiring a receiver.
			zombieHits[0].transform.root.SendMessage("GetDamage", SendMessageOptions.DontRequireReceiver);
			// Damage is rounded to a whole number between the minimum and maximum. For example, 10
			// to 20 might give 14.
			zombieHits[0].GetComponent<FPSPlayer>().ApplyDamage(Mathf.Round(Random.Range(minAttackDamage, maxAttackDamage)));
		}
		
		PlaySoundFX(ZombieSoundFX.Attack);
	}
	
	[RPC]
	public void KillSelf(string limb, Vector3 direction, int force, int dieStyle)
	{
		// The dying guard turns repeated calls into no-ops. The master relays the kill to the
		// others once.
		if(!dying)
		{
			dying = true;
			
			if(!LevelManager.me.isSinglePlayer && LevelManager.me.IsMasterClient())
			{
				photonView.RPC("KillSelf",
						PhotonTargets.Others,
						limb, direction, force, dieStyle);
			}
			
			// A dieStyle of 1 spawns a ragdoll and removes this zombie. Any other value plays the
			// death animation in place.
			if(dieStyle == 1)	//	ragdoll
			{
				CreateZombieRagdoll createZombieRagdoll = (Instantiate(
					deathPrefab,
					transform.position,
					transform.rotation) as GameObject).GetComponent<CreateZombieRagdoll>();
				
				createZombieRagdoll.targetZombie = transform;
				createZombieRagdoll.hitDirection = direction;
				createZombieRagdoll.hitLimb = limb;
				createZombieRagdoll.force = force;
				
				if(LevelManager.me.isSinglePlayer)
					Destroy(gameObject);
				else
				{
					if(LevelManager.me.IsMasterClient())
						PhotonNetwork.Destroy(gameObject);
					else
						DestroyMySelfButPhotonView();	//	kill all childs & scripts
				}
			}
			else				// melee
			{
				animator.SetFloat(ZombieAnimStates.state, 0);
				animator.SetBool(ZombieAnimStates.death, true);
			}
			
			collider.enabled = false;
		}
	}
	
	void DestroyMySelfButPhotonView()
	{
		// GetComponentInChildren finds this object's own Transform first, and iterating over it
		// yields the direct children.
		Transform childs = GetComponentInChildren<Transform>();
		foreach(Transform child in childs)
			Destroy(child.gameObject);
		
		Component[] scripts = gameObject.GetComponents<Component>();
		foreach(Component script in scripts)
			if(!script.GetType().Equals(typeof(Transform)) && !script.GetType().Equals(typeof(PhotonView)) && !script.GetType().Equals(typeof(NetworkZombie)))
				Destroy(script);
	}
	
	public void AttackBarrier()
	{
		// The condition reduces to single-player or master client, so only one client damages the
		// barrier.
		if(LevelManager.me.isSinglePlayer || (!LevelManager.me.isSinglePlayer && LevelManager.me.IsMasterClient()))
			zombieManager.DamageBarrier();
	}
	
	void KillMySelf(RagdollData r)
	{
		KillSelf(r.limb, r.direction, r.force, r.dieStyle);
	}
	
	void ClimbTopCheck()
	{
	}
	
	void ClifCheck()
	{
		
	}
	
	void JumpInTheAir(int addForce)
	{
		
	}
	
	void Scream()
	{
		PlaySoundFX(ZombieSoundFX.SingleScream);
	}
	
	void DeathAnimFinish()
	{
		// In single-player the object is removed 2 seconds later. In multiplayer only the master
		// destroys it, and that destroy removes it on every client.
		if(LevelManager.me.isSinglePlayer)
			Destroy(gameObject, 2);
		else
			if(LevelManager.me.IsMasterClient())
				PhotonNetwork.Destroy(gameObject);
	}
	
	//	MASTER CLIENT STUFF
	
	public void OnMasterSwitched(int oldMaster, int newMaster)
	{
		// Every client destroys its copy, but the new master first creates a replacement that it
		// owns.
		if(newMaster == PhotonNetwork.player.ID) {
			CloneGameObject();
		}
		
		PhotonNetwork.Destroy(gameObject);
	}
	
	void OnEnable()
	{
		// Subscribes while enabled. OnDisable and OnDestroy both unsubscribe, so the static event
		// holds no destroyed zombies.
		NetworkManager.me.MasterClientSwitched += OnMasterSwitched;
	}
	
	void OnDisable()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}
	
	void OnDestroy()
	{
		NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
	}
	
	void CloneGameObject()
	{
		if(inited)	//	for fast zombie kill sometimes throwned error
		{
			GameObject createdZombie = Create((string)photonView.instantiationData[0], correctPlayerPos, correctPlayerRot);
			
			ZombieManager createdZombieManager = createdZombie.GetComponent<ZombieManager>();
			
			// The reaction value is the sign of toAction, so -2 gives -1, 0 gives 0 and 3 gives 1.
			// It becomes 2 when the animator's state float is negative.
			int reactionActor = Sign(toAction);
			
			if (animator.GetFloat(ZombieAnimStates.state) < 0) reactionActor = 2;
			
			createdZombieManager.StartZombie(health,reactionActor, false, true, toAction);
			
			createdZombieManager.zombieState = ZombieState.Walking;
			createdZombieManager.OnZombieDeath +=new ZombieManager.ZombieDeathHandler(LevelManager.me.OnZombieDeath);
			
			Animator createdAnimator = createdZombie.GetComponent<Animator>();
			
			for(int i = 0; i < animator.layerCount; i++)
			{
				AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(i);
				
				// Each layer resumes at its current normalized time. The exception is layer 2 with
				// action 2 or -2, which restarts at 0.25.
				createdAnimator.Play(animatorState.nameHash, i,
					i == 2 && (toAction == 2 || toAction == -2) ? 0.25f : animatorState.normalizedTime);
			}
			
			createdAnimator.SetFloat(ZombieAnimStates.state, animator.GetFloat(ZombieAnimStates.state));
			createdAnimator.SetBool(ZombieAnimStates.attack, animator.GetBool(ZombieAnimStates.attack));
			createdAnimator.SetInteger(ZombieAnimStates.attack_type, animator.GetInteger(ZombieAnimStates.attack_type));
			createdAnimator.SetBool(ZombieAnimStates.reaction, animator.GetBool(ZombieAnimStates.reaction));
			createdAnimator.SetBool(ZombieAnimStates.death, animator.GetBool(ZombieAnimStates.death));
			createdAnimator.SetBool(ZombieAnimStates.ripoff, animator.GetBool(ZombieAnimStates.ripoff));
			createdAnimator.SetInteger(ZombieAnimStates.action, toAction);
			
			// Child local poses are copied by index, which relies on both hierarchies having the
			// same child order.
			for(int i = 0; i < createdZombie.transform.childCount; i++)
			{
				Transform bone = createdZombie.transform.GetChild(i);
				Transform correctBone = transform.GetChild(i);
				bone.localPosition = correctBone.localPosition;
				bone.localRotation = correctBone.localRotation;
			}
			
			createdZombie.transform.position = correctPlayerPos;
			createdZombie.transform.rotation = correctPlayerRot;
			
			// Velocity is carried over only when this body is non-kinematic.
			if(!rigidbody.isKinematic)
				createdZombie.rigidbody.velocity = rigidbody.velocity;
			
		}
	}
	
	int Sign(float number)
	{
		return (number < 0) ? -1 : (number > 0) ? 1 : 0;
	}
}
