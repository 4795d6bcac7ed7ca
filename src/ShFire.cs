using UnityEngine;

// Shared script for a fire.
public class ShFire : ShDamage
{
    
}
