/*
 * Inherits ClThrown's destroy-time prefab spawning without changes.
 */
using UnityEngine;

public class ClEffect : ClThrown
{
}
