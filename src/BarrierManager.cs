using UnityEngine;

/// <summary>
/// A barrier in front of an entrance. Zombies in its break area hit it down; the player in its
/// repair area holding the repair button builds it up again, while no zombie is in its break area.
/// </summary>
public class BarrierManager : MonoBehaviour {

	public float maxHealth;
	public GameObject boards;
	public AudioClip[] soundFX;

	[HideInInspector]
	public float health;
	[HideInInspector]
	public bool isDown;
	[HideInInspector]
	public bool isUnderAttack;
	private bool isPlayerInRepairArea;
	private AudioSource barrierAS;

	void Awake(){
		health = maxHealth;
		barrierAS = GetComponent<AudioSource>();
	}

	void Update(){
		if(isPlayerInRepairArea && LevelManager.me.isRepairing && !isUnderAttack && health < maxHealth){
			health = Mathf.Min(maxHealth, health + Constants.RepairSpeed * Time.deltaTime);
			if(isDown){
				isDown = false;
				boards.SetActive(true);
			}
			// A finished repair pays once, on the frame it reaches full health.
			if(health >= maxHealth){
				PlaySoundFX(BarrierSoundFX.Restore);
				LevelManager.me.ScoreUpdate(Constants.BarrierRepairScore, 0);
			}
		}
	}

	public void ApplyDamage(float damage){
		health = Mathf.Max(0.0f, health - damage);
		if(health <= 0 && !isDown){
			isDown = true;
			boards.SetActive(false);
			PlaySoundFX(BarrierSoundFX.Drop);
		}
		else{
			PlaySoundFX(BarrierSoundFX.Hit);
		}
	}

	public void ToggleBreakArea(bool isInBreakArea){
		isUnderAttack = isInBreakArea;
	}

	public void ToggleRepairArea(bool isInRepairArea){
		isPlayerInRepairArea = isInRepairArea;
		LevelManager.me.ToggleSwitchRepair(isInRepairArea);
	}

	void PlaySoundFX(BarrierSoundFX sfx){
		barrierAS.clip = soundFX[(int)sfx];
		barrierAS.Play();
	}
}
