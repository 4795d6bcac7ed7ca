/*
 * Drives the world camera. From Awake it sweeps between pairs of points under cameraLocations,
 * moving to the next pair every sweepTime seconds; StartClient ends that, destroys main menu
 * objects and records the default field of view. SetToPlayer must come before any player-based
 * call, since they all read the player. Play then runs in first-person, third-person or static
 * mode: SetCamera or CycleCamera places the camera, HandleCamera moves and aims it each frame
 * outside first person, and Orient turns the player's rotation transform. ResetGraphics applies
 * saved effect toggles, Screenshot briefly overrides them, and StartCameraEffects adds a random
 * drift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    /// <summary>
    /// Target the random drift eases toward; RandomDirection picks a new one each second.
    /// </summary>
    Vector2 goalRotation = Vector2.zero;
    public Transform worldCameraT;
    public Transform firstPersonT;
    public Camera worldCamera;
    public Camera firstPersonCamera;
    public Behaviour fogComponent;
    public Behaviour occlusionComponent;
    public Behaviour bloomComponent;
    public Behaviour sunShaftsComponent;
    public Behaviour colorComponent;
    public string fogKey;
    public string occlusionKey;
    public string bloomKey;
    public string sunShaftsKey;
    public string colorKey;
    [SerializeField]
    CameraEffects[] effects;
    [SerializeField]
    Component[] mainMenuComponents;
    [SerializeField]
    Transform cameraLocations;
    [SerializeField]
    float sweepTime;
    /// <summary>
    /// Index of the cameraLocations child being swept.
    /// </summary>
    int cameraIndex;
    ShPlayer player;
    [System.NonSerialized]
    public float defaultFOV;
    /// <summary>
    /// Time.time at which the current sweep ends.
    /// </summary>
    float stopTime;
    [System.NonSerialized]
    public CameraMode cameraMode;
    string screenshotFolder;
    int screenshotCounter;

    public void ResetGraphics()
    {
        // Each toggle is stored as an int: any nonzero value enables the effect, and a missing key
        // leaves it enabled.
        if (PlayerPrefs.HasKey(fogKey))
        {
            fogComponent.enabled = System.Convert.ToBoolean(PlayerPrefs.GetInt(fogKey));
        }
        else
        {
            fogComponent.enabled = true;
        }
        if (PlayerPrefs.HasKey(occlusionKey))
        {
            occlusionComponent.enabled = System.Convert.ToBoolean(PlayerPrefs.GetInt(occlusionKey));
        }
        else
        {
            occlusionComponent.enabled = true;
        }
        if (PlayerPrefs.HasKey(bloomKey))
        {
            bloomComponent.enabled = System.Convert.ToBoolean(PlayerPrefs.GetInt(bloomKey));
        }
        else
        {
            bloomComponent.enabled = true;
        }
        if (PlayerPrefs.HasKey(sunShaftsKey))
        {
            sunShaftsComponent.enabled = System.Convert.ToBoolean(PlayerPrefs.GetInt(sunShaftsKey));
        }
        else
        {
            sunShaftsComponent.enabled = true;
        }
        if (PlayerPrefs.HasKey(colorKey))
        {
            colorComponent.enabled = System.Convert.ToBoolean(PlayerPrefs.GetInt(colorKey));
        }
        else
        {
            colorComponent.enabled = true;
        }
    }

    public IEnumerator Screenshot()
    {
        // The folder is set up once, and the counter starts at the number of files already there,
        // so with three files the next capture is 3.png.
        if (screenshotFolder == null)
        {
            screenshotFolder = Application.dataPath;
            screenshotFolder += "/Screenshots";
            System.IO.Directory.CreateDirectory(screenshotFolder);
            screenshotCounter = System.IO.Directory.GetFiles(screenshotFolder).Length;
        }
        string filename = string.Format(screenshotFolder + "/" + screenshotCounter + ".png");
        // For the capture every effect is on, and the world camera uses forward rendering with 8x
        // MSAA.
        fogComponent.enabled = true;
        occlusionComponent.enabled = true;
        bloomComponent.enabled = true;
        sunShaftsComponent.enabled = true;
        colorComponent.enabled = true;
        worldCamera.renderingPath = RenderingPath.Forward;
        worldCamera.allowMSAA = true;
        firstPersonCamera.allowMSAA = true;
        QualitySettings.antiAliasing = 8;
        // One frame lets the new settings take effect before capturing.
        yield return null;
        ScreenCapture.CaptureScreenshot(filename);
        // CaptureScreenshot writes at the end of the frame, so the settings are kept one more
        // frame before reverting.
        yield return null;
        QualitySettings.antiAliasing = 0;
        firstPersonCamera.allowMSAA = false;
        worldCamera.allowMSAA = false;
        worldCamera.renderingPath = RenderingPath.DeferredShading;
        // Effects return to the saved toggles rather than staying all on.
        ResetGraphics();
        screenshotCounter++;
    }
    
    public void Orient(float dx, float dy)
    {
        // Angles are Euler degrees from 0 to 360; x is pitch, driven by the first argument.
        Vector3 newRotation = player.GetRotationT().localEulerAngles;
        newRotation.x += dx;
        newRotation.y += dy;
        // Roll is zeroed so only pitch and yaw change.
        newRotation.z = 0;
        float viewAngleLimit = player.ActiveMovable().viewAngleLimit;
        float nViewAngleLimit = 360 - viewAngleLimit;
        // Pitch is clamped to the limit on either side of level: with limit 80, x = 95 becomes 80
        // and x = 250 becomes 280, while 30 or 300 are left alone.
        if (newRotation.x > viewAngleLimit && newRotation.x < 180)
        {
            newRotation.x = viewAngleLimit;
        }
        else if (newRotation.x < nViewAngleLimit && newRotation.x > 180)
        {
            newRotation.x = nViewAngleLimit;
        }
        player.GetRotationT().localEulerAngles = newRotation;
    }

    public void GetMouseInput()
    {
        // Sensitivity scales with zoom: a field of view of 30 against a default of 60 halves the
        // turn rate.
        float multiplyer = worldCamera.fieldOfView / defaultFOV;
        // Vertical mouse movement feeds pitch and horizontal movement feeds yaw.
        Orient(Input.GetAxis("Mouse Y") * player.manager.vSensitivity * multiplyer, Input.GetAxis("Mouse X") * player.manager.hSensitivity * multiplyer);
    }

    public void ResetCamera()
    {
        if (cameraMode == CameraMode.FirstPerson)
        {
            // A player who can move has the camera at its origin; otherwise the camera rides the
            // head bone 0.9 units up.
            if (player.CanMove())
            {
                worldCameraT.SetParent(player.originT);
                worldCameraT.localPosition = Vector3.zero;
            }
            else
            {
                worldCameraT.SetParent(player.clPlayer.headBone);
                worldCameraT.localPosition = new Vector3(0, 0.9f, 0);
            }
            worldCameraT.localRotation = Quaternion.identity;
            // The transport's hideInterior object is off in first person and on in other modes.
            if (player.curTransport && player.curTransport.clTransport.hideInterior)
            {
                player.curTransport.clTransport.hideInterior.SetActive(false);
            }
        }
        else
        {
            worldCameraT.SetParent(null);
            if (player.curTransport && player.curTransport.clTransport.hideInterior)
            {
                player.curTransport.clTransport.hideInterior.SetActive(true);
            }
        }
    }

    public void HandleCamera()
    {
        if (cameraMode != CameraMode.FirstPerson)
        {
            // Step size grows with distance from the head: at 10 units away, each frame the key
            // reports down moves the camera 10 × deltaTime units.
            float move = Time.deltaTime * Vector3.Distance(worldCameraT.position, player.clPlayer.headBone.position);
            if (player.manager.clManager.GetKeyDown(Key.CameraUp))
            {
                worldCameraT.Translate(0, move, 0, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraDown))
            {
                worldCameraT.Translate(0, -move, 0, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraLeft))
            {
                worldCameraT.Translate(-move, 0, 0, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraRight))
            {
                worldCameraT.Translate(move, 0, 0, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraIn))
            {
                worldCameraT.Translate(0, 0, move, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraOut))
            {
                worldCameraT.Translate(0, 0, -move, Space.Self);
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraZoomIn))
            {
                // Zoom changes the field of view by a share of itself: with deltaTime 0.02, a 60
                // degree view shrinks by 1.2.
                worldCamera.fieldOfView -= Time.deltaTime * worldCamera.fieldOfView;
            }
            if (player.manager.clManager.GetKeyDown(Key.CameraZoomOut))
            {
                worldCamera.fieldOfView += Time.deltaTime * worldCamera.fieldOfView;
            }
            Vector3 direction = GetFocus(false) - worldCameraT.position;
            // The view turns smoothly toward the focus point at a rate of six times deltaTime per
            // frame.
            worldCameraT.rotation = Quaternion.Slerp(worldCameraT.rotation, Quaternion.LookRotation(direction), Time.deltaTime * 6);
            if (cameraMode == CameraMode.ThirdPerson)
            {
                float distance = GetCameraDistance();
                direction = GetFocus(true) - worldCameraT.position;
                // Third person only pulls the camera in, to exactly the allowed distance, when it
                // is farther than that. A closer camera is not pushed out, and static mode never
                // follows.
                if (direction.magnitude > distance)
                {
                    worldCameraT.position += direction.normalized * (direction.magnitude - distance);
                }
            }
        }
    }
    
    /// <summary>
    /// Offset focus sits higher than the plain one: 9 versus 4 units above a transport's origin,
    /// and 3 versus 0 above the head bone.
    /// </summary>
    Vector3 GetFocus(bool offsetPosition)
    {
        if (player.curTransport)
        {
            if (offsetPosition)
            {
                return player.curTransport.GetOrigin() + Vector3.up * 9;
            }
            else
            {
                return player.curTransport.GetOrigin() + Vector3.up * 4;
            }
        }
        else
        {
            if (offsetPosition)
            {
                return player.clPlayer.headBone.position + Vector3.up * 3;
            }
            else
            {
                return player.clPlayer.headBone.position;
            }
        }
    }

    /// <summary>
    /// Three times the transport's front offset z, or 7 units on foot.
    /// </summary>
    float GetCameraDistance()
    {
        if (player.curTransport)
        {
            return player.curTransport.frontOffset.z * 3;
        }
        return 7;
    }

    public void DestroyCameraLocations()
    {
        Destroy(cameraLocations.gameObject);
        cameraLocations = null;
    }

    public void StartClient()
    {
        // Detaching and stopping every coroutine ends the menu sweep before its objects are
        // destroyed.
        worldCameraT.parent = null;
        StopAllCoroutines();
        foreach (Component component in mainMenuComponents)
        {
            // A Transform cannot be destroyed alone, so its GameObject is destroyed instead.
            if (component is Transform)
            {
                Destroy(component.gameObject);
            }
            else
            {
                Destroy(component);
            }
        }
        mainMenuComponents = null;
        DestroyCameraLocations();
        // Baseline for zoom reset and mouse sensitivity scaling.
        defaultFOV = worldCamera.fieldOfView;
    }

    public void SetToPlayer(ShPlayer p)
    {
        player = p;
    }

    public void CycleCamera()
    {
        // Order: first person, third person, static, then back to first person.
        switch (cameraMode)
        {
            case CameraMode.FirstPerson:
                cameraMode = CameraMode.ThirdPerson;
                break;
            case CameraMode.ThirdPerson:
                cameraMode = CameraMode.Static;
                break;
            case CameraMode.Static:
                cameraMode = CameraMode.FirstPerson;
                break;
            default:
                break;
        }
        SetCamera(cameraMode);
    }

    void SetHeadCastingMode(UnityEngine.Rendering.ShadowCastingMode mode)
    {
        // Head and face wearables are handled; either slot may be empty or lack a skinned mesh.
        ShWearable wearable = player.curWearables[(int)WearableType.Head];
        if (wearable && wearable.skinnedMesh)
        {
            wearable.skinnedMesh.shadowCastingMode = mode;
        }
        wearable = player.curWearables[(int)WearableType.Face];
        if (wearable && wearable.skinnedMesh)
        {
            wearable.skinnedMesh.shadowCastingMode = mode;
        }
    }

    public void SetCamera(CameraMode cameraMode)
    {
        // CancelZoom runs before the mode changes, so leaving first person still undoes its zoom.
        CancelZoom();
        this.cameraMode = cameraMode;
        ResetCamera();
        if (cameraMode == CameraMode.FirstPerson)
        {
            // In first person, head gear only casts shadows, which keeps it out of view.
            SetHeadCastingMode(UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly);
            player.clPlayer.SetLayer(true);
        }
        else
        {
            SetHeadCastingMode(UnityEngine.Rendering.ShadowCastingMode.On);
            if (cameraMode == CameraMode.Static)
            {
                // Static mode places the camera ahead of the offset focus: current velocity plus 4
                // units forward and 2 up.
                worldCameraT.position =
                    GetFocus(true) +
                    player.ActiveMovable().positionRB.velocity +
                    player.ActiveMovable().GetPositionT().forward * 4 +
                    player.ActiveMovable().GetPositionT().up * 2;
            }
            else
            {
                // Third person starts GetCameraDistance behind the offset focus.
                worldCameraT.position = GetFocus(true) - player.ActiveMovable().GetPositionT().forward * GetCameraDistance();
            }
            player.clPlayer.SetLayer(false);
        }
        player.manager.clManager.HUD.Reset();
    }

    public void CancelZoom()
    {
        // Only first person has zoom state to undo, and this also needs a current equipable.
        if (cameraMode == CameraMode.FirstPerson)
        {
            player.clPlayer.zoom = false;
            player.curEquipable.clEquipable.interp = 0;
            firstPersonT.parent = worldCameraT;
            firstPersonT.localPosition = Vector3.zero;
            firstPersonT.localRotation = Quaternion.identity;
            worldCamera.fieldOfView = firstPersonCamera.fieldOfView = defaultFOV;
        }
    }

    IEnumerator ChangeCamera()
    {
        WaitForSeconds delay = new WaitForSeconds(0.1f);
        while (true)
        {
            stopTime = Time.time + sweepTime;
            // The end time is checked every 0.1 s, so a switch can lag by up to that.
            while (Time.time < stopTime)
            {
                yield return delay;
            }
            cameraIndex++;
            // Wraps around the children: with three locations the order is 0, 1, 2, 0.
            cameraIndex %= cameraLocations.childCount;
        }
    }

    IEnumerator SweepDirection()
    {
        WaitForEndOfFrame delay = new WaitForEndOfFrame();
        while (true)
        {
            yield return delay;
            Transform t1 = cameraLocations.GetChild(cameraIndex).GetChild(0);
            Transform t2 = cameraLocations.GetChild(cameraIndex).GetChild(1);
            // Fraction of the sweep done: sweepTime 10 with 4 s left gives 0.6.
            float normalTime = 1 - (stopTime - Time.time) / sweepTime;
            worldCameraT.position = Vector3.Lerp(t1.position, t2.position, normalTime);
            worldCameraT.rotation = Quaternion.Slerp(t1.rotation, t2.rotation, normalTime);
        }
    }

    /// <summary>
    /// Both sweep coroutines run from the start until StartClient or StartCameraEffects stops all
    /// coroutines.
    /// </summary>
    void Awake()
    {
        StartCoroutine(ChangeCamera());
        StartCoroutine(SweepDirection());
    }

    public void ClearEffects()
    {
        foreach (CameraEffects effect in effects)
        {
            foreach (Behaviour component in effect.behaviors)
            {
                component.enabled = false;
            }
        }
    }

    public void StartCameraEffects(byte index)
    {
        // Stops any earlier effect loop, and the menu sweep if it is still running.
        StopAllCoroutines();

        foreach (Behaviour component in effects[index].behaviors)
        {
            component.enabled = true;
        }

        StartCoroutine(RandomOrient());
    }

    IEnumerator RandomOrient()
    {
        StartCoroutine(RandomDirection());
        Vector2 randomDirection = Vector2.zero;
        // Runs while the player's current effect is active, easing toward the goal each frame and
        // applying the result as a turn delta.
        while (player.effects[player.currentEffect].active)
        {
            randomDirection = Vector2.Lerp(randomDirection, goalRotation, Time.deltaTime);
            Orient(randomDirection.x, randomDirection.y);
            yield return null;
        }
        // Disables the group for player.currentEffect, the index in force when the effect ends.
        foreach (Behaviour component in effects[player.currentEffect].behaviors)
        {
            component.enabled = false;
        }
    }

    IEnumerator RandomDirection()
    {
        WaitForSeconds delay = new WaitForSeconds(1);
        while (player.effects[player.currentEffect].active)
        {
            // A new random goal inside the unit circle each second.
            goalRotation = Random.insideUnitCircle;
            yield return delay;
        }
    }
}
