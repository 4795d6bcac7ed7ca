/*
 * Declares SvShield as a subclass of SvEquipable with no members of its own.
 */
using UnityEngine;

public class SvShield : SvEquipable
{
}
