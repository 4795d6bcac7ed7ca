/*
 * Displays one recorded offense: the crime name, the time until it expires, its jail time, the
 * witness and whether the player was disguised. View Details shows two game messages, one for how
 * long ago the offense was committed and one for how long remains before it expires.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClCrimeButton : ClButton
{
    [SerializeField]
    private Text crimeLabel;
    [SerializeField]
    private Text expirationLabel;
    [SerializeField]
    private Text jailtimeLabel;
    [SerializeField]
    private Text witnessLabel;
    [SerializeField]
    private Text disguisedLabel;

    [System.NonSerialized]
    public CrimeInfo crimeInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("View Details", TrueTest, ViewDetailsAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        crimeInfo = (CrimeInfo)buttonInfo;

        Offense offense = crimeInfo.offense;
        Crime crime = offense.GetCrime();
        crimeLabel.text = crime.crimeName;
        // Only the Minutes and Seconds parts of each span are formatted, so 125 seconds shows as 2
        // and 5.
        System.TimeSpan span = System.TimeSpan.FromSeconds(offense.AdjustedExpiration());
        expirationLabel.text = string.Format(ClManager.timeFormat, span.Minutes, span.Seconds);
        span = System.TimeSpan.FromSeconds(crime.jailtime);
        jailtimeLabel.text = string.Format(ClManager.timeFormat, span.Minutes, span.Seconds);

        // A killed witness always reads "Killed". With no witness object, the label keeps whatever
        // text it already had.
        if (offense.witnessType == Offense.WitnessType.Killed)
        {
            witnessLabel.text = "Killed";
        }
        else if (offense.witness)
        {
            witnessLabel.text = offense.witness.username;
        }

        if (offense.disguised)
        {
            disguisedLabel.text = "Yes";
        }
        else
        {
            disguisedLabel.text = "No";
        }
    }

    protected void ViewDetailsAction()
    {
        Offense offense = crimeInfo.offense;
        // Elapsed seconds since the offense. For example, Time.time 400 and commitTime 280 give
        // 120, shown as 2 and 0.
        float difference = Time.time - offense.commitTime;
        System.TimeSpan span = System.TimeSpan.FromSeconds(difference);
        string time = string.Format(ClManager.timeFormat, span.Minutes, span.Seconds);
        buttonInfo.manager.clManager.ShowGameMessage("Commited " + time + " ago");
        // Remaining time is the adjusted expiration minus the elapsed time. An expiration of 300
        // with 120 elapsed leaves 180, shown as 3 and 0.
        span = System.TimeSpan.FromSeconds(offense.AdjustedExpiration() - difference);
        time = string.Format(ClManager.timeFormat, span.Minutes, span.Seconds);
        buttonInfo.manager.clManager.ShowGameMessage("Expires in " + time);
    }
}
