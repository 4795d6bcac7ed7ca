/*
 * Client damaging entity type that adds nothing to ClDestroyable.
 */
using UnityEngine;

public class ClDamage : ClDestroyable
{

}
