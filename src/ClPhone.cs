/*
 * Declares ClPhone as a subclass of ClUsable with no members of its own.
 */
using UnityEngine;

public class ClPhone : ClUsable
{
}
