/*
 * Behaves exactly as ShThrown and adds nothing of its own.
 */
using UnityEngine;

public class ShExplosion : ShThrown
{
}
