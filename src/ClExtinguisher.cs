/*
 * Declares ClExtinguisher as a subclass of ClHitscan with no members of its own.
 */
using UnityEngine;

public class ClExtinguisher : ClHitscan
{
}
