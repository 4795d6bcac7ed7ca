/*
 * Abstract server base for items, with no members of its own.
 */
using UnityEngine;

public abstract class SvItem : SvEntity {
}
