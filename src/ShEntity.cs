/*
 * The shared part of every entity. SvEntity (server) and ClEntity (client) are its two sides; the
 * manager keeps the one its side needs in PreInitialize. Places are the children of
 * ShManager.placesT, and an entity's parent is its place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Shared state and helpers for an entity: identity, transform and place lookup, and the inventory
/// and trade dictionaries. On the server it also tells the owner and any viewers about inventory
/// changes.
/// </summary>
public class ShEntity : MonoBehaviour
{
    [NonSerialized] public int ID;
    public int index;
    [NonSerialized] public ShManager manager;
    public SvEntity svEntity;
    public ClEntity clEntity;

    [NonSerialized] public bool isWorldEntity;
    public bool hasInventory;
    public bool shop;
    public int value;

    [NonSerialized] public Renderer[] renderers;
    [NonSerialized] protected Collider mainCollider;
    [NonSerialized] public List<Collider> colliders;

    [NonSerialized] public Transform originalParent;
    [NonSerialized] public Vector3 originalPosition;
    [NonSerialized] public Quaternion originalRotation;

    /// <summary>
    /// Keyed by item index. AddItem drops an entry once its count reaches zero or below, so a
    /// missing key means a count of 0.
    /// </summary>
    [NonSerialized] public Dictionary<int, InventoryItem> myItems = new Dictionary<int, InventoryItem>();
    [NonSerialized] public Dictionary<int, InventoryItem> tradeItems = new Dictionary<int, InventoryItem>();
    /// <summary>
    /// These players are sent inventory deltas from TransferItem, and ClearAllViewers detaches
    /// them.
    /// </summary>
    [NonSerialized] public HashSet<ShPlayer> viewers = new HashSet<ShPlayer>();

    /// <summary>
    /// A single static buffer and writer serve SerializeShop for every entity; the writer is
    /// rewound before each use.
    /// </summary>
    static byte[] shopBuffer = new byte[4096];
    static NetworkWriter shopWriter = new NetworkWriter(shopBuffer);

    /// <summary>
    /// The original parent, position and rotation are captured here, before Initialize can spawn or
    /// move the entity.
    /// </summary>
    void PreInitialize(int ID, ShManager manager)
    {
        this.ID = ID;
        this.manager = manager;
        isWorldEntity = true;
        renderers = GetComponentsInChildren<Renderer>();
        mainCollider = GetComponent<Collider>();
        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        originalParent = GetParent();
        originalPosition = GetPosition();
        originalRotation = GetRotation();
    }

    public void PreInitialize(int ID, ShManager manager, SvManager svManager)
    {
        PreInitialize(ID, manager);
        svEntity.svManager = svManager;
        // Object.Destroy only takes effect at the end of the frame, so the field is also nulled to
        // keep the now-unused side from being reached.
        Destroy(clEntity);
        clEntity = null;
        svEntity.enabled = true;
        enabled = true;
    }

    public void PreInitialize(int ID, ShManager manager, ClManager clManager)
    {
        PreInitialize(ID, manager);
        clEntity.clManager = clManager;
        Destroy(svEntity);
        svEntity = null;
        clEntity.enabled = true;
        enabled = true;
    }

    public virtual void Initialize()
    {
        // The server activates the entity at its current transform and parent before its side
        // initializes; on the client, clEntity.Initialize runs without that Spawn.
        if (manager.isServer)
        {
            Spawn(GetPosition(), GetRotation(), GetParent());
            svEntity.Initialize();
        }
        else
            clEntity.Initialize();
    }

    public virtual void Spawn(Vector3 position, Quaternion rotation, Transform placeT)
    {
        SetParent(placeT);
        SetTransform(position, rotation, true);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Does the same as Spawn except for activating the GameObject.
    /// </summary>
    public virtual void Reset(Vector3 position, Quaternion rotation, Transform placeT)
    {
        SetParent(placeT);
        SetTransform(position, rotation, true);
    }

    public virtual void SetTransform(Vector3 position, Quaternion rotation, bool zeroVelocity)
    {
        GetPositionT().SetPositionAndRotation(position, rotation);
    }

    public virtual void Destroy()
    {
        if (manager.isServer)
            svEntity.Destroy();
        else
            clEntity.Destroy();
        // The side-specific teardown runs first, and then the GameObject itself is destroyed.
        Destroy(gameObject);
    }

    /// <summary>
    /// A coroutine: it has to be started with StartCoroutine before the delay and Destroy take
    /// place.
    /// </summary>
    protected IEnumerator DestroyDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy();
    }

    public virtual void CleanUp()
    {
        if (manager.isServer)
            ClearAllViewers();
    }

    public virtual void DestroyExtras()
    {
    }

    public virtual ShItem GetCollectedItem()
    {
        return null;
    }

    public virtual bool IsAttackable(ShPlayer attacker)
    {
        return true;
    }

    public virtual ShMovable ActiveMovable()
    {
        return null;
    }

    public virtual ShPlayer ActiveController()
    {
        return null;
    }

    public Transform GetPositionT()
    {
        return transform;
    }

    public Transform GetParent()
    {
        return GetPositionT().parent;
    }

    public void SetParent(Transform t)
    {
        GetPositionT().SetParent(t);
    }

    public Vector3 GetPosition()
    {
        return GetPositionT().position;
    }

    public void SetPosition(Vector3 position)
    {
        GetPositionT().position = position;
    }

    public Quaternion GetRotation()
    {
        return GetPositionT().rotation;
    }

    public virtual Vector3 GetOrigin()
    {
        return GetPosition();
    }

    public Vector3 GetWaterline()
    {
        return GetPosition();
    }

    public bool IsUnderwater()
    {
        Vector3 p = GetWaterline();
        // Compares the waterline height with the ocean surface computed from the current time, the
        // weather fraction and this entity's x and z.
        return p.y < OceanJob.WaterLevel(Time.time, manager.weatherFraction, p.x, p.z);
    }

    public Place GetPlace()
    {
        // The parent's sibling index under the places root doubles as the index into
        // manager.places. This needs a parent, so a root-level entity throws a
        // NullReferenceException here.
        return manager.places[GetParent().GetSiblingIndex()];
    }

    public bool IsOutside()
    {
        // Place 0 counts as outside.
        return GetParent() == manager.places[0].transform;
    }

    public float Distance(ShEntity other)
    {
        return Distance(other.GetPosition());
    }

    public float Distance(Vector3 position)
    {
        return Vector3.Distance(GetPosition(), position);
    }

    public float SquareDistance(Vector3 position)
    {
        // Skips the square root, for comparing against a squared radius.
        return (GetPosition() - position).sqrMagnitude;
    }

    public virtual void TransferItem(byte deltaType, int itemIndex, int amount, bool dispatch)
    {
        // Additive and subtractive deltas change only myItems, while the trade deltas move the
        // amount between the two dictionaries. For example, MeToTrade of 3 when myItems holds 5
        // leaves 2 there and 3 in tradeItems. Any other type changes nothing locally.
        switch (deltaType)
        {
            case DeltaInv.AddToMe:
            case DeltaInv.OtherToMe:
            case DeltaInv.StealFromOther:
                AddItem(myItems, itemIndex, amount);
                break;
            case DeltaInv.RemoveFromMe:
            case DeltaInv.MeToOther:
                AddItem(myItems, itemIndex, -amount);
                break;
            case DeltaInv.MeToTrade:
                AddItem(myItems, itemIndex, -amount);
                AddItem(tradeItems, itemIndex, amount);
                break;
            case DeltaInv.TradeToMe:
                AddItem(tradeItems, itemIndex, -amount);
                AddItem(myItems, itemIndex, amount);
                break;
        }

        // The owner receives the raw delta. Each viewer receives the delta mapped through
        // DeltaInv.ViewerDelta, and viewers are skipped when that mapping is Null.
        if (dispatch && manager.isServer)
        {
            svEntity.Send(SendTo.Self, Channel.Reliable, ClPacket.TransferItem, deltaType, itemIndex, amount);
            byte viewerDelta = DeltaInv.ViewerDelta[deltaType];
            if (viewerDelta != DeltaInv.Null)
                foreach (ShPlayer viewer in viewers)
                    viewer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.TransferItem, viewerDelta, itemIndex, amount);
        }
    }

    protected void AddItem(Dictionary<int, InventoryItem> items, int itemIndex, int amount)
    {
        InventoryItem invItem;
        // An existing entry is adjusted; for example, a count of 2 with an amount of -5 becomes
        // -3, so the entry is removed.
        if (items.TryGetValue(itemIndex, out invItem))
        {
            invItem.count += amount;
            if (invItem.count <= 0)
                items.Remove(itemIndex);
        }
        else if (amount > 0)
        {
            items[itemIndex] = new InventoryItem(manager.GetEntity<ShItem>(itemIndex), amount);
        }
    }

    public int MyItemCount(int itemIndex)
    {
        return ItemCount(myItems, itemIndex);
    }

    public int ItemCount(Dictionary<int, InventoryItem> items, int itemIndex)
    {
        InventoryItem item;
        return items.TryGetValue(itemIndex, out item) ? item.count : 0;
    }

    public void ClearAllViewers()
    {
        // The set is cleared only after the loop, because removing entries while enumerating would
        // throw.
        foreach (ShPlayer viewer in viewers)
        {
            viewer.otherEntity = null;
            viewer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyMenu);
        }
        viewers.Clear();
    }

    public SizedArray SerializeShop()
    {
        shopWriter.SeekZero();
        // Each item writes three values: its index, its count and the value of the whole stack.
        // The result holds the buffer with the written length, in dictionary enumeration order.
        foreach (InventoryItem invItem in myItems.Values)
        {
            shopWriter.Write(invItem.item.index);
            shopWriter.Write(invItem.count);
            shopWriter.Write(invItem.item.GetValue(invItem.count, true));
        }
        return new SizedArray(shopBuffer, shopWriter.Position);
    }
}
