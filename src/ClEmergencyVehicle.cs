/*
 * Runs the siren sound and spinning lights for an emergency vehicle and offers its driver actions
 * to turn the siren on or off. The flag lives on the emergencyVehicle component and is set from
 * activation data or through SetSiren. The menu actions only send a SetSiren request and never
 * change the flag here. A coroutine started in OnEnable checks the flag every physics step and
 * starts or stops the audio and lights to match.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class ClEmergencyVehicle : ClVehicle
{
    [SerializeField]
    protected ShEmergencyVehicle emergencyVehicle;
    [SerializeField]
    private GameObject policeLightsObject;
    [SerializeField]
    private Transform policeLightsT;
    [SerializeField]
    private AudioSource sirenSound;

    public override void RefreshActions()
    {
        base.RefreshActions();

        actions.Add(new Action("Siren On", SirenOnTest, SirenOnAction));
        actions.Add(new Action("Siren Off", SirenOffTest, SirenOffAction));
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        StartCoroutine(SirenRunning());
    }

    public override void ClActivateEntity(NetworkReader reader)
    {
        base.ClActivateEntity(reader);

        // Read after all base fields, so it pairs with the last activation argument, index 9, that
        // SvEmergencyVehicle fills.
        emergencyVehicle.siren = reader.ReadBoolean();
    }

    public void SetSiren(bool setting)
    {
        emergencyVehicle.siren = setting;
    }

    private IEnumerator SirenRunning()
    {
        WaitForFixedUpdate delay = new WaitForFixedUpdate();
        while (true)
        {
            if (emergencyVehicle.siren && !vehicle.IsDead())
            {
                // Checking isPlaying means Play and SetActive run once per switch-on, not every
                // step.
                if (!sirenSound.isPlaying)
                {
                    sirenSound.Play();
                    policeLightsObject.SetActive(true);
                }
                // Time is wrapped at 360 s and then times 400, so at 1.5 s the angle is 600
                // degrees and it stays below 144000.
                policeLightsT.localEulerAngles = new Vector3(0f, Time.time % 360 * 400, 0f);
            }
            else if (sirenSound.isPlaying)
            {
                sirenSound.Stop();
                policeLightsObject.SetActive(false);
            }
            yield return delay;
        }
    }

    protected bool SirenOnTest()
    {
        return emergencyVehicle.ActiveController() == clManager.myPlayer && !emergencyVehicle.siren;
    }

    protected void SirenOnAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SetSiren, true);
    }

    protected bool SirenOffTest()
    {
        return emergencyVehicle.ActiveController() == clManager.myPlayer && emergencyVehicle.siren;
    }

    protected void SirenOffAction()
    {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SetSiren, false);
    }
}
