/**
 * SvEntity.cs
 * The serverside representation of ShEntity.cs.
 * 
 * For information on the client-side representation, see ClEntity.cs
 * For information on the hybrid representation, see ShEntity.cs
 **/

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Adds server-side functionality to ShEntity.
public class SvEntity : MonoBehaviour 
{
    #region Fields
    // The hybrid version of this class
    public ShEntity entity;

    // A list of entities that can currently see this entity (optional, can be null)
    public IDCollection<ShEntity> subscribedPlayers;


    // A reference to the SvManager
    [NonSerialized] public SvManager svManager;

    // The server-side connection value (-1 for serverside entities, 0 after a disconnect).
    [NonSerialized] public int connection = -1;

    // The Sector that this is located in. Throwing back to the grid-based sectior system.
    [NonSerialized] public Sector sector;
    [NonSerialized] public MultiDictionary<Transform, int, int, Sector> localSectors = new MultiDictionary<Transform, int, int, Sector>();

    // The current defined send function.
    private Dictionary<int, Action<int>> sender = new Dictionary<int, Action<int>>();

    // Whether or not this entity respawns. Default true.
    [NonSerialized] public bool respawnable = true;

    // Whether the server places this entity somewhere random upon creation.
    [NonSerialized] public bool randomSpawn;

    // Whether to delay sending packets (avoids problems involving initialization order).
    [NonSerialized] public bool holdPackets;
    [NonSerialized] public List<Packet> packetQueue = new List<Packet>();


    // The path to this prefab in the Resources folder.
    protected string resourcePath;

    // Destroys the entity after a fixed amount of time (e.g. for a thrown ShMeleeWeapon).
    public float destroyAfter;

    // Whether this entity destroys itself when empty.
    public bool destroyEmpty;

    // Whether the Lockpick command works on this entity.
    public bool lockable;

    // An array of possible starting item options for random stock generation.
    public ItemOption[] itemOptions;

    // A Dictionary of items of which this entity will restock (when no one else sees it).
    private Dictionary<int, InventoryItem> defaultItems;

    // The parameters sent to the client in order to succesfully instatiate this entity.
    protected object[] activateArgs;
    #endregion
    #region Virtual
    // Gets the time it takes for this entity to respawn (default 60 seconds).
    public virtual float GetRespawnDelay()
    {
        return 60;
    }

    // Determines whether the entity can respawn (system dependent)
    // E.G. if a player is on top of a respawn building, the NPC inhabitant can't spawn there (yet).
    public virtual bool SpawnOK() 
    {
        return true;
    }
    #endregion

    #region Packet Sending

    // Gets the scene heirarchy sibling index for the originalParent.
    protected byte GetOriginalParentIndex()
    {
        return (byte)entity.originalParent.GetSiblingIndex();
    }

    // Informs the client of this entity's original position & rotation, without instantiating a new one.
    public void ResetOriginal()
    {
        // Reset to original position (e.g. upon NPC respawn or death).
        SvReset(entity.originalPosition, entity.originalRotation, GetOriginalParentIndex());
    }

    // Informs the client of random position & rotation (same place), without instantiating a new one.
    public void SvRelocate(Transform t)
    {
        // Update transform
        entity.SetTransform(t.position, t.rotation, true);

        // Inform client
        Send(SendTo.Local, Channel.Reliable, ClPacket.Relocate, entity.ID, t.position, t.rotation);
    }

    // Informs the client of random position & rotation (same place), without instantiating a new one.
    public void SvRelocate(Vector3 position, Quaternion rotation)
    {
        // Update transform
        entity.SetTransform(position, rotation, true);

        // Inform client
        Send(SendTo.Local, Channel.Reliable, ClPacket.Relocate, entity.ID, position, rotation);
    }
    #endregion

    // Sets the parameters to send this entity to the client via instantiation.
    protected virtual void ActivateParameters()
    {
        if (activateArgs == null)
            activateArgs = new object[2];
        activateArgs[0] = entity.ID;
        activateArgs[1] = (subscribedPlayers == null);
    }

    // Sends activation packets from the server to the player (on how to instantiate this entity).
    public void SendActivateToOther(ShEntity other)
    {
        if (other != entity)
        {            
            ActivateParameters();
            
            // Make subscribedPlayers visible when they enter the sectors (set their bool).
            other.svEntity.Send(SendTo.Self, Channel.Reliable, ClPacket.ActivateEntity, activateArgs);
        }
    }

    // Sends a deactivation packet to a client (the equivalent of destroying this).
    public void SendDeactivateToOther(ShEntity other)
    {
        if (other != entity)
        {
            // Make subscribedPlayers visible when they enter the sectors (set their bool).
            other.svEntity.Send(SendTo.Self, Channel.Reliable, ClPacket.DeactivateEntity, entity.ID);
        }
    }

    // Adds packets to the EntityManager that send scene initialization parameters (for player connections).
    public virtual void AddEntityPacket()
    {
        object[] args = null;
        InitializeParameters(ref args, false);
        Send(SendTo.AllOthers, Channel.Reliable, ClPacket.AddEntity, args);
    }

    // Initializes entity server-side
    public virtual void Initialize()
    {
        #region Packet Routing
        sender.Add(SendTo.Self, SendToSelf);
        sender.Add(SendTo.Local, SendToLocal);
        sender.Add(SendTo.LocalOthers, SendToLocalOthers);
        sender.Add(SendTo.All, SendToAll);
        sender.Add(SendTo.AllOthers, SendToAllOthers);
        #endregion

        // Add yourself to the master entity list (contains all entities from all connections)
        AddEntityPacket();
        entity.manager.entities.Add(entity);

        // Add yourself to the connection's player list (for sending massive information packets)
        if (!IsServerside())
            svManager.players.Add(connection, entity as ShPlayer);

        // Set your inventory items at random.
        if (entity.hasInventory && IsServerside())
            SetRandomItems();

        entity.DestroyExtras();

        if (destroyAfter > 0f)
            StartCoroutine(DestroyAfter());

        if (randomSpawn)
            Despawn();
    }

    IEnumerator DestroyAfter()
    {
        yield return new WaitForSeconds(destroyAfter);
        entity.Destroy();
    }

    // Sets the NPC's initial inventory myItems. They spice up society.
    protected virtual void SetRandomItems()
    {
        if (IsServerside())
            foreach (ItemOption io in itemOptions)
                if (!io.option)
                    Debug.Log("Exception: No item:" + name);
                else if (UnityEngine.Random.value < io.chance)
                {
                    int itemCount = UnityEngine.Random.Range(io.minCount, io.maxCount);
                    if (itemCount > 0)
                        entity.TransferItem(DeltaInv.AddToMe, io.option.index, itemCount, false);
                }
    }

    // Gets the door (if any) connected via portal to the entity's place.
    public ShExit GetDoor()
    {
        if (entity.IsOutside())
            return null;
        return entity.GetPlace().mainDoor;
    }

    // Gets the Sector that this entity should be in, based on its place & position. - The new system relies on playerSubscribers.
    protected Sector GetEntitySector()
    {
        Transform parent = entity.GetParent();
        if (!parent)
            Debug.Log("Exception: Null Parent: " + name);

        return svManager.GetSector(parent, entity.GetPosition());
    }

    // A system that determines which Sectors this entity can see and spawns them if they are empty.
    public virtual IEnumerator CheckLocalSectors()
    {
        yield return null;

        NewSector(GetEntitySector());
    }

    // Allows a player to subscribe to this entity's myTransform and physics. Useful when being brought into a vehicle or getting mounted.
    public void AddSubscribedPlayer(ShPlayer player)
    {
        subscribedPlayers.Add(player);        
        object[] args = null; 
        InitializeParameters(ref args, false);
        player.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.AddEntity, args);         // Add the player as visible on the client
        SendActivateToOther(player);                                                                // Add this as visible on the client
        player.svPlayer.subscribedEntities.Add(entity);
    }

    // Removes a player from this entity's myTransform and physics subscription. Useful when being kicked from a vehicle or getting dismounted.
    public void RemoveSubscribedPlayer(ShPlayer player)
    {
        player.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.DestroyEntity, entity.ID);   // Remove entity on the client
        subscribedPlayers.Remove(player);                                                           // Remove the player on the client
        player.svPlayer.subscribedEntities.Remove(entity);
    }

    // Determines how local entities change when entering a new sector.
    public virtual void NewSector(Sector newSector)
    {
        int xMin, xMax, zMin, zMax;
        newSector.GetSectorLimits(svManager.sectorRange, out xMin, out xMax, out zMin, out zMax);

        // Add local Sectors and remove Sectors not within this range
        List<Sector> outRangeSectors = new List<Sector>();
        foreach (Sector s in localSectors)
            if (s.placeT != entity.GetParent() || s.x < xMin || s.x >= xMax || s.z < zMin || s.z >= zMax)
            {
                foreach (ShEntity en in s.centered)
                    if (!en.svEntity.IsServerside())
                        SendDeactivateToOther(en);

                s.RemoveControlled(entity);
                outRangeSectors.Add(s);
            }

        // Remove the out of range sectors;
        foreach (Sector outRange in outRangeSectors)
            localSectors.Remove(outRange.placeT, outRange.x, outRange.z);

        // Add to the correct the center sector.
        if (sector != null)
            sector.RemoveCentered(entity);

        // Add new sectors in range.
        for (int xIndex = xMin; xIndex < xMax; xIndex++)
            for (int zIndex = zMin; zIndex < zMax; zIndex++)
            {
                if (!svManager.sectors.ContainsKey(entity.GetParent(), xIndex, zIndex))
                    svManager.sectors[entity.GetParent(), xIndex, zIndex] = new Sector(entity.GetParent(), xIndex, zIndex, svManager.checkSectors);

                // Activate the new sector and all its inhabitants on the client (with special case for playerSubscribers)
                if (!localSectors.ContainsKey(entity.GetParent(), xIndex, zIndex))
                    OnAddedSector(xIndex, zIndex);
            }

        // Set the local center sector to the new sector
        sector = localSectors[entity.GetParent(), newSector.x, newSector.z];
        sector.AddCentered(entity);
    }

    // Determines how an added sector should affect other entities (can be overridden)
    protected virtual void OnAddedSector(int x, int z)
    {
        // Add the Sector to the myEntity list
        localSectors[entity.GetParent(), x, z] = svManager.sectors[entity.GetParent(), x, z];
        localSectors[entity.GetParent(), x, z].AddControlled(entity);

        // Send the activate & sync to all the new sector's inhabitants
        foreach (ShEntity en in localSectors[entity.GetParent(), x, z].centered)
            if (!en.svEntity.IsServerside())
                SendActivateToOther(en);
    }

    // Removes all previously subscribed sectors from this entity (used in scene changes to prevent memory exceptions).
    private void RemoveSectors(bool sendDeactivate)
    {
        // Don't remove sectors for players (they have subscribedEntities instead.)
        if (subscribedPlayers != null)
            return;

        // Remove me from all the local containers
        foreach (Sector s in localSectors)
        {
            // Deactivate me on the client
            if (sendDeactivate)
                foreach (ShEntity en in s.centered)
                    if (!en.svEntity.IsServerside())
                        SendDeactivateToOther(en);

            // Remove me locally
            s.RemoveControlled(entity);
        }

        localSectors.Clear();

        // Remove me from the center sector
        if (sector != null)
        {
            sector.RemoveCentered(entity);
            sector = null;
        }
    }

    protected virtual void SameSector(Sector oldSector)
    {
    }

    #region Destroy
    // Manages any scene switch or player disconnects during the parent.Destroy() function.
    public virtual void Destroy()
    {
        if (entity.manager.entities.Remove(entity))
        {
            // Increment the entity count availability
            svManager.availableIDs.Enqueue(entity.ID);

            // Clear all viewers for safety
            if (entity.hasInventory)
                entity.ClearAllViewers();

            // Remove myself from the local sectors
            RemoveSectors(false);

            // Remove myself from the scene client wide
            Send(SendTo.AllOthers, Channel.Reliable, ClPacket.DestroyEntity, entity.ID);

            // Remove all server-sync'ed viewers. A viewer is basically a 'bool' that says whether or not a player
            // Can see a certain object outside of the sector. E.G. Getting into a vehicle with a driver seat
            if (subscribedPlayers != null)
            {
                // Remove each subscribedPlayers subscription
                foreach (ShPlayer sp in subscribedPlayers)
                    sp.svPlayer.subscribedEntities.Remove(entity);

                // Remove from myself
                subscribedPlayers.Clear();
            }

            if (IsServerside())
            {
                // Respawn (if flagged to do so)
                if (respawnable)
                    svManager.AddNewEntityDelay(entity.manager.GetEntity(entity.index).gameObject, entity.GetPlace(), entity.GetPosition(), entity.GetRotation(), true, GetRespawnDelay());
            }
            else
            {
                // Fast player cleanup
                svManager.players.Remove(connection);
                connection = 0;     // Connection 0 signifies a disconnect to SendToConnection fromServerManager.
            }
        }
    }
    #endregion

    #region Serverside Utilities
    // Gets all entities of a certain type in range of this entity's Sectors (client or server).
    public List<T> GetLocalInRange<T>(float range) where T : ShEntity
    {
        // Pythagorean
        range *= range;

        List<T> found = new List<T>();
        // Check each local sector
        foreach (Sector s in localSectors)
            // Check each center of each sector.
            foreach (ShEntity e in s.centered)
                if (e != entity)
                {
                    T d = e as T;
                    if (d && Vector3.SqrMagnitude(d.GetOrigin() - entity.GetOrigin()) < range)
                        found.Add(d);
                }
        return found;
    }

    // Damages entities in a radial area around this entity's position. Also spawns and sends an explosion to all local players.
    public void ExplosionDamage(float range, float damage, ShPlayer attacker)
    {
        // Check for destroyable objects
        List<ShDestroyable> found = GetLocalInRange<ShDestroyable>(range);

        // Damage & physically-force all local destroyable objects
        foreach (ShDestroyable d in found)
        {
            // Check visibility for players
            ShPlayer dPlayer = d as ShPlayer;
            if (dPlayer && !dPlayer.IsVisible())
                continue;

            // Get directional vector between the entities
            Vector3 directional = d.GetOrigin() - entity.GetOrigin();
            float realDamage = (range - directional.magnitude) / range * damage;

            // Damage entity from explosion
            if (!d.IsDead())
                d.svDestroyable.Damage(DamageIndex.Explosion, realDamage, attacker, null);

            // Blast entity away from explosion
            ShPhysical physical = d as ShPhysical;
            if (physical && !physical.positionRB.isKinematic)
                physical.svPhysical.SvForce(directional.normalized * realDamage * 3);
        }
    }

    // Activates an effect for all local entities based on range.
    public void EffectRadius(byte effectIndex, float radius)
    {
        List<ShPlayer> found = GetLocalInRange<ShPlayer>(radius);

        // Effect each local player.
        foreach (ShPlayer p in found)
            p.StartEffect(effectIndex);
    }
    #endregion

    #region Initialization & Sending Parameters
    // Sets the parameters to send to the client about how to instaniate this entity
    public virtual void InitializeParameters(ref object[] initializeArgs, bool isPlayer)
    {
        if (initializeArgs == null)
            initializeArgs = new object[4];
        initializeArgs[0] = entity.index;
        initializeArgs[1] = entity.ID;
        initializeArgs[2] = entity.GetPosition();
        initializeArgs[3] = entity.GetRotation();
    }
    #endregion

    // Called when the server spawns and enables this entity.
    protected virtual void OnEnable()
    {
        if (entity.isWorldEntity)       // E.G. Excludes Vehicles from CheckLocalSectors
        {
            // Check local sectors to see which to add and which to ignore.
            if (subscribedPlayers == null)
                StartCoroutine(CheckLocalSectors());

            // Restock any critical NPC entities.
            if (IsServerside() && entity.hasInventory)
                if (respawnable)
                    StartCoroutine(RestockItems());
        }
    }

    #region Connection
    // Determines whether this is a serverside-only entity or not.
    public bool IsServerside()
    {
        return connection == -1;
    }
    #endregion

    // Puts this entity to sleep for future use.
    public virtual void Despawn()
    {
        entity.CleanUp();
        RemoveSectors(true);
        gameObject.SetActive(false);
    }

    // Informs the client of this entity's new position & rotation w/o instantiating a new one.
    public void SvReset(Vector3 position, Quaternion rotation, byte placeIndex)
    {
        Send(SendTo.Local, Channel.Reliable, ClPacket.Reset, entity.ID, position, rotation, placeIndex);
        entity.Reset(position, rotation, entity.manager.places[placeIndex].transform);
    }

    #region Packet Sending

    // Sends a packet to a single player.
    protected void SendToPlayer(ShEntity toPlayer, int channel)
    {
        if (toPlayer.svEntity.IsServerside() || toPlayer.svEntity.connection == 0)
            return;

        // Make sure the player can see this!
        if (subscribedPlayers == null || subscribedPlayers.Contains(toPlayer))
        {
            // Check whether to delay the packet until the player is 100% activated on the client.
            if (toPlayer.svEntity.holdPackets)
            {
                // Store a packet before they're in.
                if (channel != Channel.Unreliable)
                    toPlayer.svEntity.packetQueue.Add(new Packet(channel));
                return;
            }

            svManager.SendToConnection(toPlayer.svEntity.connection, channel);
        }
    }

    protected virtual void SendToSelf(int channel)
    {
        
    }

    // Sends a packet directly to both the entity, subscribed players, and non-subscribed distant players.
    protected virtual void SendToLocal(int channel)
    {
        SendToLocalOthers(channel);
    }

    // Sends a packet to all subscribed players and non-subscribed distant players.
    protected void SendToLocalOthers(int channel)
    {        
        // Send to subscribed first (lowest level)
        if (subscribedPlayers != null)
        {
            SendToAllOthers(channel);
            return;
        }        

        // Send to other local sectors (faster loop)
        foreach (Sector s in localSectors)
            foreach (ShEntity e in s.centered)
                if (e != entity && !e.svEntity.IsServerside())            // Exclude self!
                    e.svEntity.SendToSelf(channel);
    }

    // Sends a packet to everyone (including the entity)
    protected void SendToAll(int channel)
    {        
        // Send directly to players only (not entities)
        foreach (ShPlayer sp in svManager.players.Values)
            SendToPlayer(sp, channel);
    }

    // Sends a packet to all players except this entity.
    protected void SendToAllOthers(int channel)
    {
        // Send directly to players only (not entities)
        foreach (ShPlayer sp in svManager.players.Values)
            if (sp != entity)
                SendToPlayer(sp, channel);
    }
    #endregion

    #region Buy/Sell Inventory/Weapons
    // Moves an inventory item from this entity to a customer and collects money.
    public bool BuyEntity(ShPlayer buyer)
    {
        if (buyer.MyMoneyCount() >= entity.value)
        {
            buyer.TransferMoney(DeltaInv.RemoveFromMe, entity.value, true);
            return true;
        }

        // Custom error message!
        buyer.svPlayer.Send(SendTo.Self, Channel.Unsequenced, ClPacket.GameMessage, "Not enough funds");
        return false;
    }
    #endregion

    #region NPC Inventory Restock
    // Periodically restocks missing inventory items.
    public IEnumerator RestockItems()
    {
        // Wait for inventory to be set.
        yield return null;

        // Add default inventories if not already!
        if (defaultItems == null)
        {
            // Set the default inventories.
            defaultItems = new Dictionary<int, InventoryItem>();

            foreach (KeyValuePair<int, InventoryItem> x in entity.myItems)
                defaultItems[x.Key] = new InventoryItem(x.Value.item, x.Value.count, 0);
        }

        WaitForSeconds delay = new WaitForSeconds(60);
        while (true)
        {
            yield return delay;
            RestockAmount(0.1f);
        }
    }

    // Refills a portion of missing item.
    public virtual void RestockAmount(float amount)
    {
        // Gets rid of innapropriate items
        List<int> removableKeys = new List<int>();
        foreach (KeyValuePair<int, InventoryItem> x in entity.myItems)
        {
            // If the default items doesn't have the item, then remove it after restocking.
            if (!defaultItems.ContainsKey(x.Key))
                removableKeys.Add(x.Key);
        }


        foreach (int missing in removableKeys)
            entity.TransferItem(DeltaInv.RemoveFromMe, missing, Mathf.CeilToInt(entity.MyItemCount(missing) * amount), false);

        // Gets rid of extra defaults and adds necessary
        foreach (KeyValuePair<int, InventoryItem> x in defaultItems)
        {
            int difference = entity.MyItemCount(x.Key) - DefaultItemCount(x.Key);
            if (difference > 0)
            {
                difference = Mathf.CeilToInt(difference * amount);
                entity.TransferItem(DeltaInv.RemoveFromMe, x.Key, difference, false);
            }
            else if (difference < 0)
            {
                difference = Mathf.FloorToInt(difference * amount);
                entity.TransferItem(DeltaInv.AddToMe, x.Key, -difference, false);
            }
        }
    }

    // Gets the default amount of an item for this entity.
    public int DefaultItemCount(int itemIndex)
    {
        return entity.ItemCount(defaultItems, itemIndex);
    }
    #endregion

    #region Shopkeeper Code
    // Opens inventory shop for myEntity with customer.
    public virtual void Shop(ShPlayer customer)
    {
        customer.otherEntity = entity;
        entity.viewers.Add(customer);
        customer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.Shopping, entity.ID, entity.SerializeShop());
    }
    #endregion

    #region Packing Utilities
    // Sends a packet to the desired entities.
    public void Send(int sendType, int channel, byte packet, params ValueType[] args)
    {
        Buffers.WriteObject(packet, args);
        sender[sendType](channel);
    }

    // Sends a packet to the desired entities (with object args).
    public void Send(int sendType, int channel, byte packet, object[] args)
    {
        Buffers.WriteObject(packet, args);
        sender[sendType](channel);
    }

    // Sends a packet without serialized ValueTypes
    public void Send(int sendType, int channel, byte packet, string s)
    {
        Buffers.writer.SeekZero();
        Buffers.writer.Write(packet);
        Buffers.writer.Write(s);
        sender[sendType](channel);
    }

    // Sends a packet without serialized ValueTypes
    public void Send(int sendType, int channel, byte packet, int i, string s)
    {
        Buffers.writer.SeekZero();
        Buffers.writer.Write(packet);
        Buffers.writer.Write(i);
        Buffers.writer.Write(s);
        sender[sendType](channel);
    }

    // Sends a packet without serialized ValueTypes
    public void Send(int sendType, int channel, byte packet, byte[] b)
    {
        Buffers.writer.SeekZero();
        Buffers.writer.Write(packet);
        Buffers.writer.WriteBytesFull(b);
        sender[sendType](channel);
    }

    // Sends a packet without serialized ValueTypes
    public void Send(int sendType, int channel, byte packet, int i, byte[] b)
    {
        Buffers.writer.SeekZero();
        Buffers.writer.Write(packet);
        Buffers.writer.Write(i);
        Buffers.writer.WriteBytesFull(b);
        sender[sendType](channel);
    }
    #endregion
}
