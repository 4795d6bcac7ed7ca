/*
 * Declares abstract ClHitscan as a subclass of ClUsable with no members of its own.
 */
using UnityEngine;

public abstract class ClHitscan : ClUsable
{
}
