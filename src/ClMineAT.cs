/*
 * Behaves exactly as ClExplosion and adds nothing of its own.
 */
using UnityEngine;

public class ClMineAT : ClExplosion
{
}
