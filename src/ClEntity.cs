/*
 * Client side of a world entity: it wraps an ShEntity to offer context actions, each of which
 * sends a reliable request carrying the entity ID. It can highlight the first renderer with the
 * outline shader and place a coloured map marker. Initialize registers the entity with its manager
 * before building actions, and Destroy unregisters it after restoring any highlight materials.
 * Network handlers either spawn the entity, optionally under the local player's parent, or apply a
 * position and rotation read from the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ClEntity : ClActionable
{
    [SerializeField]
    protected ShEntity entity;
    [System.NonSerialized]
    public SpriteRenderer mapMarkerSprite;
    
    /// <summary>
    /// Shared materials of the first renderer, captured before highlighting. They are put back when
    /// unhighlighting and during cleanup.
    /// </summary>
    protected Material[] originalMaterials;
    protected Material[] highlightedMaterials;

    [System.NonSerialized]
    public ClManager clManager;

    // Set up menu buttons
    public override void RefreshActions()
    {
        // Each action's test decides whether it is offered. Get Value never shows here, because
        // BuyEntityTest returns false unless a subclass overrides it.
        actions.Add(new Action("Shop", ShopTest, ShopAction));
        actions.Add(new Action("View Items", ViewTest, ViewAction));
        actions.Add(new Action("Get Value", BuyEntityTest, GetEntityValueAction));
        actions.Add(new Action("Collect", CollectTest, CollectAction));
    }

    protected virtual bool ShopTest()
    {
        return entity.shop;
    }

    protected virtual bool NonShopTest()
    {
        return !entity.shop;
    }

    protected void ShopAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.OpenShop, entity.ID);
    }

    protected virtual bool ViewTest()
    {
        return entity.isWorldEntity && entity.hasInventory && !entity.shop;
    }

    protected void ViewAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.ViewItems, entity.ID);
    }

    protected virtual bool BuyEntityTest()
    {
        return false;
    }

    protected void GetEntityValueAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.EntityValue, entity.ID);
    }

    protected virtual bool CollectTest()
    {
        return entity.GetCollectedItem() != null;
    }

    protected void CollectAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.Collect, entity.ID);
    }

    private void InitializeMaterials()
    {
        // Construct local edit materials to highlight entity.
        originalMaterials = entity.renderers[0].sharedMaterials;
        // Reading renderer.materials makes per-renderer copies, so the outline shader changes only
        // these copies and not the shared assets. CleanUpMaterials later destroys the copies.
        highlightedMaterials = entity.renderers[0].materials;

        foreach (Material mat in highlightedMaterials)
        {
            mat.shader = clManager.outlineShader;
        }
    }

    public override void Initialize()
    {
        // Adds the entity to its manager's list; Destroy removes it again.
        entity.manager.entities.Add(entity);
        base.Initialize();
    }

    private void CleanUpMaterials()
    {
        entity.renderers[0].sharedMaterials = originalMaterials;

        // Destroy materials that this entity locally created.
        foreach (Material mat in highlightedMaterials)
        {
            Destroy(mat);
        }

        highlightedMaterials = null;
    }

    public bool StartMapMarker(Color color)
    {
        bool started;

        // An existing marker is only recoloured, and the method returns false. It returns true
        // only when a new marker was created.
        if (mapMarkerSprite)
        {
            started = false;
        }
        else
        {
            // The marker is parented to the entity's position transform with
            // instantiateInWorldSpace false, so it takes local coordinates and moves with the
            // entity.
            GameObject mapMarkerObj = Instantiate(clManager.mapMarkerPrefab, entity.GetPositionT(), false);
            mapMarkerObj.layer = LayerIndex.mapLayer;
            mapMarkerSprite = mapMarkerObj.GetComponent<SpriteRenderer>();
            started = true;
        }

        mapMarkerSprite.color = color;

        return started;
    }

    public void DestroyMapMarker()
    {
        // A marker must exist when this is called, since mapMarkerSprite is used without a check.
        Destroy(mapMarkerSprite.gameObject);
        mapMarkerSprite = null;
    }

    public virtual void Destroy()
    {
        // Materials are cleaned up only if a highlight was ever set up, because
        // InitializeMaterials runs on first use.
        if (highlightedMaterials != null)
        {
            CleanUpMaterials();
        }

        entity.manager.entities.Remove(entity);
    }

    public void ClDeactivateEntity()
    {
        entity.CleanUp();
        gameObject.SetActive(false);
    }

    public virtual void ClActivateEntity(NetworkReader reader)
    {
        // The message starts with a flag. When it is set, the entity spawns under the local
        // player's parent transform; otherwise it spawns at the root, keeping its current position
        // and rotation.
        bool hasParent = reader.ReadBoolean();
        Transform parent;

        if (hasParent)
        {
            parent = clManager.myPlayer.GetParent();
        }
        else
        {
            parent = null;
        }

        entity.Spawn(entity.GetPosition(), entity.GetRotation(), parent);
    }

    public virtual void ClEntityData(NetworkReader reader)
    {
        // Reads a position and then a rotation, in that order, and passes false to SetTransform,
        // whereas ResetTransformAndStates passes true.
        entity.SetTransform(reader.ReadVector3(), reader.ReadQuaternion(), false);
    }

    public void HighlightEntity(bool setting)
    {
        // Nothing happens if the first renderer is missing or destroyed. Otherwise the materials
        // are built on first use and then swapped in or out.
        if (entity.renderers[0])
        {
            if (highlightedMaterials == null)
            {
                InitializeMaterials();
            }

            if (setting)
            {
                entity.renderers[0].sharedMaterials = highlightedMaterials;
            }
            else
            {
                entity.renderers[0].sharedMaterials = originalMaterials;
            }
        }
    }

    public virtual void ResetTransformAndStates(Vector3 position, Quaternion rotation)
    {
        entity.SetTransform(position, rotation, true);
    }
}
