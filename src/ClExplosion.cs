/*
 * Behaves exactly as ClThrown, spawning its destroy prefab when destroyed.
 */
using UnityEngine;

public class ClExplosion : ClThrown
{
}
