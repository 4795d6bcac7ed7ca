using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SvTerritory : SvEntity 
{
    #region Fields
	public ShTerritory territory;

	// Gang War stats
	private float endTime;
	[System.NonSerialized] public int attackerLimit, defenderLimit;
    public float attackTime;
    [System.NonSerialized] public int attackersKilled, defendersKilled;
	#endregion

    public override void Initialize()
    {
        // Set the local actions.
        svManager.SetTerritory(entity.GetPosition(), territory);
        base.Initialize();
    }

    protected override void ActivateParameters()
    {
        if (activateArgs == null)
            activateArgs = new object[4];
        activateArgs[2] = territory.ownerIndex;
        activateArgs[3] = territory.attackerIndex;
        base.ActivateParameters();
    }

	// Sets the territory's owner in all client sectors.
	public void SvSetTerritory(int owner, int attacker)
	{
		territory.ownerIndex = owner;
		territory.attackerIndex = attacker;
		
		// Set this on all the clients!
		Send(SendTo.LocalOthers, Channel.Reliable, ClPacket.SetTerritory, entity.ID, owner, attacker);
	}

	// Begins war on the territory by the attacker
    public void StartGangWar(int attacker)
	{
		if (!svManager.gangWar)
		{
			svManager.gangWar = true;

			// Get my job's territory count
			int territoryTotal = 0;
			int ownedTotal = 0;
			foreach (ShTerritory t in svManager.territories)
			{
				if (t.ownerIndex == attacker)
					ownedTotal++;

				territoryTotal++;
			}

            // Add a timer to determine when the Gang War is over.
            endTime = Time.time + attackTime;

			// Fights between every non-owned territory
            attackersKilled = 0;
            defendersKilled = 0;
            defenderLimit = 2 + ownedTotal;
			attackerLimit = Mathf.CeilToInt((territoryTotal-ownedTotal) * 0.25f);

			// Start color flashing
			SvSetTerritory(territory.ownerIndex, attacker);

			// Start end turf conditions
			StartCoroutine(Defend());

			// Send to the clients
			SendTerritoryStats();
        }
	}

	// Sends the state of the territory stats: defenderLimit, attackerLimit, time left
	public void SendTerritoryStats()
	{
		Send(SendTo.All, Channel.Reliable, ClPacket.TerritoryStats, defenderLimit - defendersKilled, attackerLimit - attackersKilled, 
			(int)(endTime - Time.time));
	}

	// Halts all color flashing and kills it.
	public void EndGangWar(int owner)
	{
		svManager.gangWar = false;
		SvSetTerritory(owner, -1);
	}

    #region Coroutines
	// Delay defenderLimit conditions
	IEnumerator Defend()
    {
        WaitForSeconds delay = new WaitForSeconds(0.5f);
        while (Time.time < endTime)
        {
            // Defenders keep the territory
            if (attackersKilled >= attackerLimit)
            {
                EndGangWar(territory.ownerIndex);
                yield break;
            }

            // Attackers take the territory
            if (defendersKilled >= defenderLimit)
            {
                EndGangWar(territory.attackerIndex);
                yield break;
            }

            yield return delay;
        }

        // Defenders keep the territory
        EndGangWar(territory.ownerIndex);
	}
    #endregion
}
