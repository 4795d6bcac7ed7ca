/*
 * Declares ClShield as a subclass of ClEquipable with no members of its own.
 */
using UnityEngine;

public class ClShield : ClEquipable
{
}
