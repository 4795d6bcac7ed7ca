/*
 * Grid cell of a place that records which entities are centered in it and which it controls, and
 * answers queries about those sets. Sectors share a three-key map indexed by place transform and
 * x/z coordinates. Constructing a sector removes its own entry from that map, and removing either
 * kind of entity writes the sector back into it.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Sector
{
    public Transform placeT;
    public int x;
    public int z;
    private MultiDictionary<Transform, int, int, Sector> checkSectors;
    public HashSet<ShEntity> centered;
    public HashSet<ShEntity> controlled;

    public Sector(Transform placeT, int x, int z, MultiDictionary<Transform, int, int, Sector> checkSectors)
    {
        centered = new HashSet<ShEntity>();
        controlled = new HashSet<ShEntity>();
        this.placeT = placeT;
        this.x = x;
        this.z = z;
        this.checkSectors = checkSectors;
        // Removing an absent entry is a no-op, so constructing a sector never fails here.
        checkSectors.Remove(placeT, x, z);
    }

    public void RemoveCentered(ShEntity e)
    {
        centered.Remove(e);
        // Re-registers this sector even if e was not in the set.
        checkSectors[placeT, x, z] = this;
    }

    public void RemoveControlled(ShEntity e)
    {
        controlled.Remove(e);
        checkSectors[placeT, x, z] = this;
    }

    public void AddCentered(ShEntity entity)
    {
        centered.Add(entity);
    }

    public void AddControlled(ShEntity entity)
    {
        controlled.Add(entity);
    }

    /// <summary>
    /// The range is square and unclamped: x=5, z=2 with range 2 gives x from 3 to 7 and z from 0 to
    /// 4.
    /// </summary>
    public void GetSectorLimits(int range, out int minX, out int maxX, out int minZ, out int maxZ)
    {
        minX = x - range;
        maxX = x + range + 1;
        minZ = z - range;
        maxZ = z + range + 1;
    }

    /// <summary>
    /// True as soon as one controlled entity's svEntity reports that it is not serverside; an empty
    /// set gives false.
    /// </summary>
    public bool PlayerControlled()
    {
        foreach (ShEntity ent in controlled)
        {
            if (!ent.svEntity.IsServerside())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as PlayerControlled, applied to the centered set instead.
    /// </summary>
    public bool HumanCentered()
    {
        foreach (ShEntity ent in centered)
        {
            if (!ent.svEntity.IsServerside())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// IsInstanceOfType also counts subclasses and interface implementers of type.
    /// </summary>
    public int AreaTypeCount(System.Type type)
    {
        var count = 0;
        foreach (ShEntity ent in controlled)
        {
            if (type.IsInstanceOfType(ent))
            {
                count++;
            }
        }
        return count;
    }
}
