/*
 * Declares ClDetonator as a subclass of ClUsable with no members of its own.
 */
using UnityEngine;

public class ClDetonator : ClUsable
{
}
