/*
 * Declares SvConsumable as a subclass of SvPlaceable with no members of its own.
 */
using UnityEngine;

public class SvConsumable : SvPlaceable
{
}
