/*
 * Behaves exactly as ShExplosion and adds nothing of its own.
 */
using UnityEngine;

public class ShMineAP : ShExplosion
{

}
