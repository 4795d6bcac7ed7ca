/*
 * Declares ClWeapon as a subclass of ClHitscan with no members of its own.
 */
using UnityEngine;

public class ClWeapon : ClHitscan
{
}
