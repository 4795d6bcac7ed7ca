/*
 * Client death zone type that adds nothing to ClEntity.
 */
using UnityEngine;

public class ClDeathZone : ClEntity
{
    
}
