using UnityEngine;

// A script for a 'Dangerous Entity', like a fire
public class ShDamage : ShDestroyable
{
    
}
