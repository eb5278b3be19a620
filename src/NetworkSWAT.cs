/*
 * Synchronises one player avatar over Photon. In multiplayer it keeps one of two rigs: the
 * first-person rig on the owning client, or the third-person SWAT model on every other client. The
 * owner writes pose, camera pitch, movement input, firing, reloading and a one-shot hit flag in
 * OnPhotonSerializeView. Remote copies read those values in the same order, drive the Animator
 * from them, and ease toward the received pose in Update. A hit reported through GetDamage is
 * routed to the owner. The alive or dead state travels through UpdatePlayerState to LevelManager.
 */
using UnityEngine;

public class NetworkSWAT : Photon.MonoBehaviour {
	public AudioSource fireAS;
	public AudioSource reloadAS;
	public Transform weapon;
	public Transform playerCamera;
	public PlayerWeapons weapons;
	
	public Transform leftWeaponPos;
	public Transform rightWeaponPos;
	
	Vector3 correctPlayerPos = Vector3.zero;
	Quaternion correctPlayerRot = Quaternion.identity;
	
	int state;
	Transform t;
	float speed = 1f;
	
	Transform flash;
	
	Transform pName;
	Transform camTransform;
	
	InputControl control;
	Ironsights ironSight;
	
	Animator animator;
	
	float aim;
	float aimTo;
	
	float nextFire = 0.05f;
	bool reloading;
	float lastFire;
	
	bool isDead;
	bool reaction;
	
	/// <summary>
	/// Static handle to the locally owned avatar's PhotonView. It is assigned only in the owner
	/// branch of Awake.
	/// </summary>
	public static PhotonView pView = null;
	
	void Awake()
	{
		// In single-player the SWAT model, voice component, PhotonView and this script are all
		// removed, so only the first-person rig is left.
		if(LevelManager.me.isSinglePlayer)
		{
			DestroyImmediate(transform.FindChild("SWAT").gameObject);
			
			DestroyImmediate(GetComponent<WalkieTalkie>());
			DestroyImmediate(GetComponent<PhotonView>());
			DestroyImmediate(GetComponent<NetworkSWAT>());
		}
		else
		{
			// Appending the view ID gives each player's avatar a distinct object name.
			gameObject.name += photonView.viewID;
			
			// On a remote copy t points at the SWAT model root, so Update moves and animates the
			// visible body.
			if(!photonView.isMine)
			{
				camTransform = Camera.main.transform;
				
				DestroyImmediate(transform.FindChild("FPS").gameObject);
				t = transform.FindChild("SWAT");
				pName = t.GetComponentInChildren<TextMesh>().transform;
				pName.GetComponent<TextMesh>().text = photonView.owner.name;
				animator = t.GetComponent<Animator>();
				flash = weapon.FindChild("Weapon").FindChild("Flash");
			}
			else
			{
				pView = photonView;
				
				DestroyImmediate(transform.FindChild("SWAT").gameObject);
				t = transform.FindChild("FPS").FindChild("Player");
				control = t.GetComponent<InputControl>();
				ironSight = t.GetComponent<Ironsights>();
			}
			
			// Seeds the interpolation targets with the current pose, so Update does not pull the
			// body toward the origin before the first network update arrives.
			correctPlayerPos = t.position;
			correctPlayerRot = t.rotation;
		}
		Camera.main.useOcclusionCulling = PlayerPrefs.GetInt("GraphicsSetting") != 0;
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Nothing is written until a current weapon behavior exists. The reader consumes
			// exactly ten values, so the write and read sequences must stay in the same order.
			if(weapons && weapons.CurrentWeaponBehaviorComponent)
			{
				stream.SendNext(t.position + Vector3.down);
				stream.SendNext(t.rotation);
				stream.SendNext(playerCamera.forward.y);
				
				// State 1 means moving: either input axis is nonzero.
				state = 0;
				if(control.moveY != 0 || control.moveX != 0)
					state = 1;
				stream.SendNext(state);
				
				stream.SendNext(control.moveX);
				stream.SendNext(control.moveY);
				
				stream.SendNext(weapons.CurrentWeaponBehaviorComponent.shooting);
				stream.SendNext(ironSight.reloading);
				
				stream.SendNext(reaction);
				// The hit flag is cleared right after it is sent, so each hit triggers one
				// reaction on the remote copies.
				reaction = false;
			}
		}
		else
		{
			correctPlayerPos = (Vector3)stream.ReceiveNext();
			// The received rotation is turned by -15 degrees about Y before it is used.
			correctPlayerRot = (Quaternion)stream.ReceiveNext() * Quaternion.Euler(0, -15, 0);
			aimTo = (float)stream.ReceiveNext();
			state = (int)stream.ReceiveNext();
			
			float vx = (float)stream.ReceiveNext();
			float vy = (float)stream.ReceiveNext();
			
			// Animation speed is the length of the input vector, clamped. For example, 0.3 and 0.4
			// give 0.5, 1 and 1 give 1.41 clamped to 1.2, and 0.1 and 0 give 0.4.
			if(state == 1)
				speed = Mathf.Clamp(Mathf.Sqrt(vx * vx + vy * vy), 0.4f, 1.2f);
			else
				speed = 1f;
			
			animator.speed = speed;
			animator.SetInteger(SWATAnimStates.state, state);
			animator.SetFloat(SWATAnimStates.vx, vx);
			animator.SetFloat(SWATAnimStates.vy, vy);
			
			bool rifle_fire = (bool)stream.ReceiveNext();
			
			if(rifle_fire)
				Fire();
			animator.SetBool(SWATAnimStates.rifle_fire, rifle_fire);
			
			reloading = (bool)stream.ReceiveNext();
			
			if(reloading)
				Reload();
			animator.SetBool(SWATAnimStates.reload, reloading);
			
			if(rifle_fire)
			{
				// Rolls the muzzle flash around its Z axis by a time-driven angle wrapped to
				// 0–360.
				flash.localRotation = Quaternion.Euler(0f, 180f, Time.time * 360 * Time.deltaTime * 40 % 360);
				flash.renderer.enabled = true;
			}
			else
				flash.renderer.enabled = false;
			
			bool reaction = (bool)stream.ReceiveNext();
			if(reaction)
				animator.SetTrigger(SWATAnimStates.reaction);
		}
	}
	
	void Update()
	{
		if(!photonView.isMine)
		{
			t.position = Vector3.Lerp(t.position, correctPlayerPos, Time.deltaTime * 5);
			t.rotation = Quaternion.Slerp(t.rotation, correctPlayerRot, Time.deltaTime * 5);
			
			// A dead avatar is forced toward a fixed aim value of 0.3.
			if(isDead)
				aimTo = 0.3f;
			
			aim = Mathf.Lerp(aim, aimTo, Time.deltaTime * 4);
			animator.SetFloat(SWATAnimStates.aim, aim - 0.1f);
			
			if(!reloading)
				weapon.LookAt(leftWeaponPos);
			
			animator.SetInteger(SWATAnimStates.state, state);
			animator.speed = speed;
			
			Transform cam = camTransform;
			// During MultiplayerDeath the name tag faces the spectator watch camera instead of the
			// main camera.
			if(LevelManager.me.levelState == LevelState.MultiplayerDeath)
				cam = LevelManager.me.watchCam.transform;
			
			Vector3 dist = pName.position - cam.position;
			Vector3 nameLookAt = cam.position - pName.position;
			nameLookAt.x = nameLookAt.z = 0;
			
			pName.LookAt(cam.position - nameLookAt);
			
			pName.rotation = cam.rotation;
			
			// The scale grows with distance so the tag keeps a similar on-screen size. At 8 units
			// the scale is 1, and at 16 units it is 2.
			pName.localScale = Vector3.one * (dist.magnitude / 8);
		}
	}
	
	public void Fire()
	{
		// Fire is called on every received update while shooting. The 0.05 s gap since lastFire
		// limits how often the shot sound restarts.
		if(Time.time > lastFire + nextFire && !photonView.isMine)
		{
			lastFire = Time.time;
			fireAS.Play();
		}
	}
	
	public void Reload()
	{
		// A reload sound that is already playing is not restarted by repeated reloading flags.
		if(!photonView.isMine && !reloadAS.isPlaying)
			reloadAS.Play();
	}
	
	public void GetDamage()
	{
		// The owner sets the flag directly. Other clients send an RPC to the owner, whose next
		// serialize broadcasts the flag to everyone.
		if(photonView.isMine)
			reaction = true;
		else
			photonView.RPC("Reaction", photonView.owner);
	}
	
	[RPC]
	public void Reaction()
	{
		reaction = true;
	}
	
	[RPC]
	public void UpdatePlayerState(bool state)
	{
		// True means alive. A dead avatar's collider is disabled so it no longer takes hits.
		isDead = !state;
		t.collider.enabled = !isDead;
		
		// The animator is assigned only on remote copies, so this check skips the owner instance.
		if(animator != null && animator) {
			animator.SetBool(SWATAnimStates.death, !state);
		}
		
		LevelManager.me.UpdatePlayerState(t, state);
	}
	
	void OnLeftRoom()
	{
		isDead = true;
		LevelManager.me.UpdatePlayerState(t, false);
	}
	
	void OnDestroy()
	{
		// Destroying the avatar reports the player to LevelManager as dead.
		OnLeftRoom();
	}
	
	public void ApplyDamage(float damage)
	{
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// Sends this avatar's alive state straight to the joining player so their copy starts with
		// matching state.
		photonView.RPC("UpdatePlayerState", newPlayer, !isDead);
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if(photonView.owner == null) {
			PhotonNetwork.Destroy(gameObject);
		}
	}
}
