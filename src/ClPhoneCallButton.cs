/*
 * Lists a phone call labelled with its job's name and offers a Call action that sends that call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClPhoneCallButton : ClButton
{
    [SerializeField]
    private Text phoneCallLabel;

    [System.NonSerialized]
    public PhoneCallInfo phoneCallInfo;

    public override void RefreshActions()
    {
        actions.Add(new Action("Call", TrueTest, CallAction));
    }

    public override void Initialize(ButtonInfo buttonInfo)
    {
        base.Initialize(buttonInfo);

        phoneCallInfo = (PhoneCallInfo)buttonInfo;
        // The call's jobIndex must be a valid index into the manager's jobInfo array, or the label
        // lookup throws.
        phoneCallLabel.text = phoneCallInfo.manager.jobInfo[phoneCallInfo.phoneCall.jobIndex].jobName;
    }

    protected void CallAction()
    {
        phoneCallInfo.phoneCall.SendCall();
    }
}
