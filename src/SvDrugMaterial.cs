/*
 * Declares SvDrugMaterial as a subclass of SvPlaceable with no members of its own.
 */
using UnityEngine;

public class SvDrugMaterial : SvPlaceable
{
}
