/*
 * Declares ClDrugMaterial as a subclass of ClPlaceable with no members of its own.
 */
using UnityEngine;

public class ClDrugMaterial : ClPlaceable
{
}
