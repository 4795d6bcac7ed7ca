/*
 * Declares SvEquipable as a subclass of SvItem with no members of its own.
 */
using UnityEngine;

public class SvEquipable : SvItem
{
}
