/*
 * Forwards zombies entering or leaving a Break trigger, and the player entering or leaving a
 * Repair trigger, to the assigned BarrierManager as on and off toggles.
 */
using UnityEngine;

public class TriggerManager : MonoBehaviour
{
	public TriggerType triggerType;
	public BarrierManager barrierManager;

	void OnTriggerEnter(Collider c)
	{
		if(triggerType == TriggerType.Break && c.CompareTag("Zombie"))
		{
			barrierManager.ToggleBreakArea(true);
		}

		if(triggerType == TriggerType.Repair && c.CompareTag("Player"))
		{
			barrierManager.ToggleRepairArea(true);
		}
	}

	void OnTriggerExit(Collider c)
	{
		if(triggerType == TriggerType.Break && c.CompareTag("Zombie"))
		{
			barrierManager.ToggleBreakArea(false);
		}

		if(triggerType == TriggerType.Repair && c.CompareTag("Player"))
		{
			barrierManager.ToggleRepairArea(false);
		}
	}
}
