/*
 * Adds nothing to ShDoor beyond being a distinct type.
 */
using UnityEngine;

public class ShExit : ShDoor
{

}
