// Stand-in for the FPS controller asset's player (FPSPlayer): hit points, damage, death, healing, revive.
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
	public float hitPoints = 100f;
	public float maximumHitPoints = 100f;

	public void ApplyDamage(float damage)
	{
		if(hitPoints <= 0f)
		{
			return;
		}
		hitPoints -= damage;
		if(hitPoints > 0f)
		{
			LevelManager.me.CheckHealthPackButton();
			return;
		}
		hitPoints = 0f;
		if(LevelManager.me.isSinglePlayer)
		{
			LevelLoadFade.me.enabled = true;
			LevelManager.me.EndGame(0);
		}
		else
		{
			LevelManager.me.KillMySelfMultiplayer();
		}
	}

	public void Revive(bool isPaidRevive = false)
	{
		hitPoints = isPaidRevive ? Constants.PaidReviveHealth : Constants.ReviveHealth;
	}

	public void HealPlayer(float min, float max)
	{
		hitPoints = Mathf.Min(maximumHitPoints, hitPoints + Random.Range(min, max));
		LevelManager.me.CheckHealthPackButton();
	}

	// A dropped first-aid kit heals on pick-up.
	void OnTriggerEnter(Collider c)
	{
		if(c.CompareTag(Strings.TagFirstAidKit))
		{
			HealPlayer(Constants.FirstAidKitMinHeal, Constants.FirstAidKitMaxHeal);
			Destroy(c.gameObject);
		}
	}
}
