/*
 * Client fire entity type that adds nothing to ClDamage.
 */
using UnityEngine;

public class ClFire : ClDamage
{
    
}
