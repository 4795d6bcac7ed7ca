/*
 * Base for doors, holding its svDoor link and a spawnPoint transform.
 */
using UnityEngine;

public abstract class ShDoor : ShEntity
{
    public SvDoor svDoor;

    public Transform spawnPoint;
}
