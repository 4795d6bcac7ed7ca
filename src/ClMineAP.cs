/*
 * Behaves exactly as ClExplosion and adds nothing of its own.
 */
using UnityEngine;

public class ClMineAP : ClExplosion
{
}
