/*
 * Inherits ShThrown's spawn velocity and collected item without changes.
 */
using UnityEngine;

public class ShEffect : ShThrown
{
}
