/*
 * Declares SvLight as a subclass of SvEquipable with no members of its own.
 */
using UnityEngine;

public class SvLight : SvEquipable
{
}
