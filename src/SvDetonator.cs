/*
 * Declares SvDetonator as a subclass of SvUsable with no members of its own.
 */
using UnityEngine;

public class SvDetonator : SvUsable
{
}
