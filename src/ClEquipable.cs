/*
 * Adds key-binding actions and a first-person zoom effect for an equipable item. StartZoom
 * launches the Zoom coroutine. Zoom moves the shared interp field toward 1 or 0 at 3 per second,
 * following the player's zoom flag as read at start, and blends field of view and camera pose with
 * it. When zoomT is set and zoom reaches 1, the first-person camera is detached so LateUpdate
 * keeps it on zoomT every frame. Zooming out reattaches it. BindKeyAction and UnbindKeyAction
 * rewrite the player's equipable slots, using the hands item to mark a free slot, then refill the
 * inventory menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClEquipable : ClItem
{
    /// <summary>
    /// Item whose player and manager drive the zoom and whose index identifies this item when
    /// binding keys.
    /// </summary>
    [SerializeField] protected ShEquipable equipable;
    /// <summary>
    /// The camera's default field of view is divided by this at full zoom, so 2 with a default of
    /// 60 gives 30.
    /// </summary>
    public float zoomFactor;
    /// <summary>
    /// Pose the first-person camera moves to while zoomed; when unset, zooming only changes field
    /// of view.
    /// </summary>
    public Transform zoomT;
    /// <summary>
    /// Zoom progress from 0 (normal) to 1 (full); it persists between Zoom runs, so a reversed zoom
    /// resumes from the current value.
    /// </summary>
    [System.NonSerialized] public float interp;

    // Sets the actions for the clEntity.
    public override void RefreshActions()
    {
        actions.Add(new Action("Bind Key", BindKeyTest, BindKeyAction));
        actions.Add(new Action("Unbind Key", UnbindKeyTest, UnbindKeyAction));

        base.RefreshActions();
    }

    // Determines if a clEntity can zoom.
    protected virtual bool CanZoom()
    {
        // Blocks zoom while switching items, outside first person, or in Fast mode unless the
        // player is in a transport.
        return !equipable.player.switching && equipable.player.clPlayer.IsFirstPerson() &&
            (equipable.player.curTransport || equipable.player.mode != MoveMode.Fast);
    }

    // Determines if a clEntity can zoom then starts zooming.
    public bool StartZoom(bool test)
    {
        // Passing false skips the CanZoom check; true is returned whenever the coroutine is
        // started.
        if (!test || CanZoom())
        {
            StartCoroutine(Zoom());
            return true;
        }
        return false;
    }

    // Moves the camera based on the zoom of the clEntity.
    private void LateUpdate()
    {
        if (equipable.player && equipable.player.clPlayer.isMain)
        {
            Transform cameraT = equipable.manager.mainCamera.firstPersonT;
            // Only acts once Zoom has detached the camera at full zoom; a parented camera follows
            // the world camera instead.
            if (!cameraT.parent)
            {
                Vector3 direction = zoomT.position - cameraT.position;
                float offset = 0.1f;
                // A distant camera jumps to 0.1 units short of zoomT and then eases in, so from
                // 0.5 away it moves 0.4 at once.
                if (direction.magnitude > offset)
                {
                    cameraT.position += direction.normalized * (direction.magnitude - offset);
                }
                else
                {
                    cameraT.position = Vector3.Lerp(cameraT.position, zoomT.position, Time.deltaTime * 10f);
                }
                float angle = Quaternion.Angle(cameraT.rotation, zoomT.rotation);
                offset = 5f;
                // Rotation works the same way: it snaps to within 5 degrees of zoomT, then slerps
                // the rest.
                if (angle > offset)
                {
                    cameraT.rotation = Quaternion.RotateTowards(cameraT.rotation, zoomT.rotation, angle - offset);
                }
                else
                {
                    cameraT.rotation = Quaternion.Slerp(cameraT.rotation, zoomT.rotation, Time.deltaTime * 5f);
                }
            }
        }
    }

    // Handles the clEntity zoom.
    protected IEnumerator Zoom()
    {
        MainCamera mainCamera = equipable.manager.mainCamera;
        float normalFOV = mainCamera.defaultFOV;
        float zoomFOV = mainCamera.defaultFOV / zoomFactor;
        // The zoom direction is captured once; the loop ends if the player's flag flips, and a
        // later run continues from interp.
        bool zoom = equipable.player.clPlayer.zoom;
        bool stop = false;
        // Zooming out reattaches the camera so it follows the world camera during the blend back.
        if (!zoom)
        {
            mainCamera.firstPersonT.parent = mainCamera.worldCameraT;
        }
        while (equipable.player.clPlayer.zoom == zoom)
        {
            // At 3 per second a full zoom takes about a third of a second.
            float zoomDelta = Time.deltaTime * 3f;
            if (zoom)
            {
                interp += zoomDelta;
                if (interp > 1f)
                {
                    interp = 1f;
                    // Detaching hands control of the camera pose to LateUpdate.
                    if (zoomT)
                    {
                        mainCamera.firstPersonT.parent = null;
                    }
                    stop = true;
                }
            }
            else
            {
                interp -= zoomDelta;
                if (interp < 0f)
                {
                    interp = 0f;
                    stop = true;
                }
            }
            if (zoomT)
            {
                Vector3 position = mainCamera.worldCameraT.position;
                Quaternion rotation = mainCamera.worldCameraT.rotation;
                mainCamera.firstPersonT.position = Vector3.Lerp(position, zoomT.position, interp);
                mainCamera.firstPersonT.rotation = Quaternion.Slerp(rotation, zoomT.rotation, interp);
            }
            Camera camera = mainCamera.worldCamera;
            // At interp 0.5 with fields of view 60 and 30 the view is 45.
            float fieldOfView = Mathf.Lerp(normalFOV, zoomFOV, interp);
            mainCamera.firstPersonCamera.fieldOfView = fieldOfView;
            camera.fieldOfView = fieldOfView;
            // The clamped final value is applied once before the coroutine stops.
            if (stop)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    // Determines if the clEntity is valid to be bound to an input.
    protected bool BindKeyTest()
    {
        return ButtonTest() && buttonInfo.type == ButtonType.Unequipped;
    }

    // Determines if the clEntity is valid to be unbound from an input.
    protected bool UnbindKeyTest()
    {
        // The hands item fills empty slots, so it can never be unbound.
        return ButtonTest() && buttonInfo.type == ButtonType.Equipped &&
            buttonInfo.invItem.item.index != buttonInfo.manager.hands.index;
    }

    // Unbinds the clEntity from an input.
    protected void UnbindKeyAction()
    {
        // Every slot holding this item is reset to hands, not only the first.
        ShEquipable[] equipable = buttonInfo.myPlayer.clPlayer.equipable;
        for (int i = 0; i < equipable.Length; i++)
        {
            if (equipable[i].index == entity.index)
            {
                buttonInfo.myPlayer.clPlayer.ChangeEquipment(i, buttonInfo.myPlayer.manager.hands);
            }
        }
        inventoryMenu.Refill();
    }

    // Binds the clEntity to an input.
    protected void BindKeyAction()
    {
        if (buttonInfo.myPlayer.HasItem(equipable.index))
        {
            // swap records that the item now occupies, or already occupied, a slot.
            bool swap = false;
            int i = 0;
            foreach (ShEquipable each in buttonInfo.myPlayer.clPlayer.equipable)
            {
                // The first hands slot receives the item and later copies go back to hands, so
                // [hands, item, hands] becomes [item, hands, hands].
                if (!swap && each.index == buttonInfo.manager.hands.index)
                {
                    buttonInfo.myPlayer.clPlayer.ChangeEquipment(i, buttonInfo.manager.GetEntity<ShEquipable>(entity.index));
                    swap = true;
                }
                else if (each.index == equipable.index)
                {
                    if (swap)
                    {
                        buttonInfo.myPlayer.clPlayer.ChangeEquipment(i, buttonInfo.manager.hands);
                    }
                    else
                    {
                        // The item was found before any free slot, so it is already bound and
                        // nothing changes.
                        swap = true;
                    }
                }
                i++;
            }
            // No free slot and no existing binding means every slot is taken.
            if (!swap)
            {
                buttonInfo.manager.clManager.ShowGameMessage("Please unbind an item first");
            }
            else
            {
                inventoryMenu.Refill();
            }
        }
    }
}
