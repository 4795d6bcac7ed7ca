using System;
using UnityEngine;

public class ShTerritory : ShEntity 
{
    public ClTerritory clTerritory;
    public SvTerritory svTerritory;
	public int ownerIndex;									// Index, not jobIndex
	[NonSerialized] public int attackerIndex = -1;			// Index, not jobIndex (-1 if none)
}
