/*
 * Declares ShDrugMaterial as a subclass of ShPlaceable with no members of its own.
 */
using UnityEngine;

public class ShDrugMaterial : ShPlaceable
{
}
