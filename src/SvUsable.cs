/*
 * Abstract server base for usables, adding nothing to the equipable base.
 */
using UnityEngine;

public abstract class SvUsable : SvEquipable {
}
