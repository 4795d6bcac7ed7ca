/*
 * Declares SvWeapon as a subclass of SvHitscan with no members of its own.
 */
using UnityEngine;

public class SvWeapon : SvHitscan
{
}
