/*
 * Declares ClLight as a subclass of ClEquipable with no members of its own.
 */
using UnityEngine;

public class ClLight : ClEquipable
{
}
