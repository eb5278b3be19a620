using UnityEngine;

/// <summary>
/// The body left by a zombie shot dead: it takes the zombie's pose and place, the hit limb is
/// pushed along the hit direction, and it goes away after destroyTimeout seconds.
/// </summary>
public class CreateZombieRagdoll : MonoBehaviour {

	public float destroyTimeout;

	[HideInInspector]
	public Transform targetZombie;
	[HideInInspector]
	public Vector3 hitDirection;
	[HideInInspector]
	public string hitLimb;
	[HideInInspector]
	public int force;

	void Start(){
		// The zombie is destroyed at the end of the frame that made this, so it may be gone here.
		if(targetZombie){
			transform.position = targetZombie.position;
			transform.rotation = targetZombie.rotation;
			CopyPose(targetZombie, transform);
		}
		
		Transform limb = FindBone(transform, hitLimb);
		if(limb != null && limb.rigidbody != null){
			limb.rigidbody.AddForce(hitDirection.normalized * force);
		}
		
		Destroy(gameObject, destroyTimeout);
	}

	void CopyPose(Transform from, Transform to){
		for(int a = 0; a < to.childCount && a < from.childCount; a += 1){
			to.GetChild(a).localPosition = from.GetChild(a).localPosition;
			to.GetChild(a).localRotation = from.GetChild(a).localRotation;
			CopyPose(from.GetChild(a), to.GetChild(a));
		}
	}

	Transform FindBone(Transform parent, string boneName){
		foreach(Transform child in parent){
			if(child.name == boneName)
				return child;
			Transform found = FindBone(child, boneName);
			if(found != null)
				return found;
		}
		return null;
	}
}
