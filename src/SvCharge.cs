/*
 * Explodes on destruction exactly as SvExplosion and adds nothing else.
 */
using UnityEngine;

public class SvCharge : SvExplosion
{

}
