/*
 * Declares abstract ClUsable as a subclass of ClEquipable with no members of its own.
 */
using UnityEngine;

public abstract class ClUsable : ClEquipable
{
}
