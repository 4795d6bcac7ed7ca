/*
 * Adds nothing to SvDoor beyond being a distinct type.
 */
using UnityEngine;

public class SvExit : SvDoor
{
}
