/*
 * Declares SvGun as a subclass of SvWeapon with no members of its own.
 */
using UnityEngine;

public class SvGun : SvWeapon
{
}
