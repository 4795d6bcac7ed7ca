/*
 * Serializable description of a place. Its index is the transform's position among its siblings,
 * cast to a byte.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class Place
{
    public Transform transform;
    public ShExit mainDoor;
    public Transform playerWaypoints;
    public Transform vehicleWaypoints;

    public byte GetIndex()
    {
        return (byte)transform.GetSiblingIndex();
    }
}
