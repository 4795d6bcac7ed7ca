/*
 * Shows a placement hologram for a placeable item. UpdateBlueprint clones the item's placeable
 * entity without colliders. At the end of every frame it moves the clone to the item's hit point,
 * facing back toward the player. HandleRenderer hides the clone when there is no hit point and
 * swaps between the manager's good and bad materials as CanPlace changes. isGood caches the
 * current material so the swap runs only on a change, and OnDestroy removes the clone together
 * with this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClPlaceable : ClUsable
{
    [SerializeField] protected ShPlaceable placeable;
    /// <summary>
    /// Hologram clone, destroyed together with this component.
    /// </summary>
    protected GameObject blueprint;
    protected Transform blueprintTransform;
    protected MeshRenderer blueprintRenderer;
    /// <summary>
    /// Whether the good material is applied; it lets HandleRenderer skip redundant material writes.
    /// </summary>
    protected bool isGood;

    // Called when this clPlaceable is destroyed.
    protected void OnDestroy()
    {
        if (blueprint)
        {
            Destroy(blueprint);
            blueprint = null;
        }
    }

    // Sets the material of the placeable's hologram.
    protected void SetMaterial(bool good)
    {
        isGood = good;
        Material material;
        if (good)
        {
            material = clManager.goodMaterial;
        }
        else
        {
            material = clManager.badMaterial;
        }
        // sharedMaterials returns a copy of the array, so every slot is overwritten and the array
        // is assigned back.
        Material[] materials = blueprintRenderer.sharedMaterials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = material;
        }
        blueprintRenderer.sharedMaterials = materials;
    }

    // Updates the placeable's hologram every frame.
    public IEnumerator UpdateBlueprint()
    {
        // Generate the blueprint from the shared placeable object.
        blueprint = Instantiate(placeable.placeableEntity);
        // Disabling first stops the colliders acting at once, since Destroy only takes effect
        // later in the frame.
        foreach (Collider eachCollider in blueprint.GetComponents<Collider>())
        {
            eachCollider.enabled = false;
            Destroy(eachCollider);
        }
        blueprintTransform = blueprint.GetComponent<Transform>();
        blueprintRenderer = blueprint.GetComponent<MeshRenderer>();
        SetMaterial(true);
        // Runs until the coroutine is stopped or this object is destroyed.
        while (true)
        {
            // Update the blueprint's position and rotation based on what the holding player is seeing.
            if (placeable.UpdateHitPoint())
            {
                blueprintTransform.position = placeable.hitPoint.point;
                // Turns the hologram opposite the player's forward direction, so it faces the
                // viewer.
                blueprintTransform.rotation = Quaternion.LookRotation(-placeable.player.GetPositionT().forward);
                HandleRenderer(true);
            }
            else
            {
                HandleRenderer(false);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    // Handles the behavior of the placeable's hologram.
    protected void HandleRenderer(bool draw)
    {
        if (draw)
        {
            if (placeable.CanPlace())
            {
                if (!isGood)
                {
                    SetMaterial(true);
                }
            }
            else if (isGood)
            {
                SetMaterial(false);
            }
            if (!blueprintRenderer.enabled)
            {
                blueprintRenderer.enabled = true;
            }
        }
        else if (blueprintRenderer.enabled)
        {
            blueprintRenderer.enabled = false;
        }
    }
}
