/*
 * Links an entrance to its clEntrance and svEntrance components.
 */
using UnityEngine;

public class ShEntrance : ShDoor
{
    public ClEntrance clEntrance;
    public SvEntrance svEntrance;
}
