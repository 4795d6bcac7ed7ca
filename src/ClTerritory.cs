using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClTerritory : ClEntity 
{
    [SerializeField] protected ShTerritory territory;
    [SerializeField] protected SpriteRenderer sprite;

    // Sets the territory's owner for difference jobs (has colors and everything).
    public override void ClActivateEntity(UnityEngine.Networking.NetworkReader reader)
    {
        base.ClActivateEntity(reader);

        ClSetTerritory(reader.ReadInt32(), reader.ReadInt32(), false);
    }

	// Sets the territory based on who's owning it at the time.
    public void ClSetTerritory(int ownerIndex, int attackerIndex, bool newAction)
	{
		// Set the owner
		Color ownerColor = territory.manager.jobInfo[ownerIndex].jobColor;
		sprite.color = new Color(ownerColor.r, ownerColor.g, ownerColor.b, 0.25f);

        if (attackerIndex >= 0)
        {
			// Set the attacker
			if (newAction)
			{	
				clManager.ShowGameMessage(territory.manager.jobInfo[attackerIndex].jobName + " attacking " + territory.manager.jobInfo[ownerIndex].jobName
					+ " territory - Check Map (Default: M)");

				// Helping gangster personal notification.
				if (clManager.myPlayer.job is Gangster)
				{
					// If your job is the attacker
					if (clManager.myPlayer.job.jobIndex == attackerIndex)
						clManager.ShowGameMessage("Help your gang attack!");

					// If your job is the defender
					else if (clManager.myPlayer.job.jobIndex == ownerIndex)
						clManager.ShowGameMessage("Help your gang defend!");
				}
			}
			
			// Lerp from the owner color to attacker color			
			StartCoroutine(FlashColors());
		}

		// Gang War over - Message clients!
		else if (newAction)
		{
			if (territory.ownerIndex == ownerIndex)
				clManager.ShowGameMessage(territory.manager.jobInfo[ownerIndex].jobName + " defended their territory");
			else
				clManager.ShowGameMessage(territory.manager.jobInfo[ownerIndex].jobName + " took a territory from " + 
					territory.manager.jobInfo[territory.ownerIndex].jobName);
		}
		
		territory.ownerIndex = ownerIndex;
		territory.attackerIndex = attackerIndex;
	}

    private IEnumerator FlashColors()
    {
        // Wait for attacker index...
        yield return null;

        // Wait for physics waits
        WaitForFixedUpdate delay = new WaitForFixedUpdate();

        // Flash attacker and owner colors per half second.
        Color ownerColor = entity.manager.jobInfo[territory.ownerIndex].jobColor;
        ownerColor = new Color(ownerColor.r, ownerColor.g, ownerColor.b, 0.25f);

        Color attackerColor = entity.manager.jobInfo[territory.attackerIndex].jobColor;
        attackerColor = new Color(attackerColor.r, attackerColor.g, attackerColor.b, 0.25f);

        while (territory.attackerIndex >= 0)
        {
            sprite.color = Color.Lerp(ownerColor, attackerColor, Time.time - Mathf.Floor(Time.time));
            yield return delay;
        }
    }
}
