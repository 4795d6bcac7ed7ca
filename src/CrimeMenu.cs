/*
 * Lists a player's offenses as buttons and totals their fines and jail time. An optional crime
 * index in args limits which buttons are cleared or created; 0 or no args means all.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrimeMenu : ListMenu
{
    [SerializeField]
    protected Text fineText;
    [SerializeField]
    protected Text jailtimeText;
    [NonSerialized]
    public ShPlayer player;

    public override void ClearButtons(params object[] args)
    {
        byte crimeIndex;
        if (args.Length > 0)
        {
            // args[0] must be a boxed byte; the unbox cast fails for any other type, such as int.
            crimeIndex = (byte)args[0];
        }
        else
        {
            crimeIndex = 0;
        }
        // Walking backwards keeps RemoveAt from shifting entries not yet visited.
        for (int i = buttonList.Count - 1; i >= 0; i--)
        {
            ClButton child = buttonList[i];
            if (crimeIndex != 0)
            {
                ClCrimeButton crimeButton = child as ClCrimeButton;
                if (!crimeButton || crimeButton.crimeInfo.offense.crimeIndex != crimeIndex)
                {
                    continue;
                }
            }
            Destroy(child.gameObject);
            buttonList.RemoveAt(i);
        }
    }

    public override void FillButtons(object[] args)
    {
        byte crimeIndex;
        if (args.Length > 0)
        {
            crimeIndex = (byte)args[0];
        }
        else
        {
            crimeIndex = 0;
        }
        foreach (Offense offense in player.offenses)
        {
            if (crimeIndex == 0 || offense.crimeIndex == crimeIndex)
            {
                CreateButton(new CrimeInfo(manager, contentPanel, player, offense));
            }
        }
        int fines = 0;
        float jailtime = 0;
        // Totals cover every offense, whatever filter was used for the buttons.
        foreach (Offense offense in player.offenses)
        {
            Crime crime = offense.GetCrime();
            fines += crime.fine;
            jailtime += crime.jailtime;
        }
        fineText.text = "$" + fines;
        TimeSpan time = TimeSpan.FromSeconds(jailtime);
        // Example: 125 seconds gives TotalMinutes 2.08, truncated to 2, and Seconds 5.
        jailtimeText.text = string.Format(ClManager.timeFormat, (int)time.TotalMinutes, time.Seconds);
    }

    public override void Initialize(ShManager manager, object[] args)
    {
        // player is set before base.Initialize because that calls FillButtons, which reads it.
        player = (ShPlayer)args[0];
        base.Initialize(manager, args);
    }
}
