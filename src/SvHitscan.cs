/*
 * Declares abstract SvHitscan as a subclass of SvUsable with no members of its own.
 */
using UnityEngine;

public abstract class SvHitscan : SvUsable
{
}
