/*
 * Sets the joined popup's alliance name from the "AllianceName" entry in JoinMessage data when a
 * message is assigned, otherwise from the current alliance, then logs the join-success funnel
 * step.
 */
using UnityEngine;
using CF.Online;
using MelriLor;
using MelriLor.FenbeLio;
using UnityEngine.UI;

public class UiAllianceJoinedPopupManager : MonoBehaviour
{
    public Text AllianceName;
    public CFMessage JoinMessage;
    // Use this for initialization
    void Start()
    {
        if (JoinMessage != null)
        {
            string allianceName = string.Empty;
            Helpers.TryGetTypedValue<string>(JoinMessage.Data, "AllianceName", out allianceName);

            AllianceName.SetText(allianceName);
        }
        else
        {
            AllianceName.SetText(AppManager.AllianceManager.Alliance.Name);
        }
        AppManager.TrackingManager.LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep.JoinAllianceSuccess);
    }
}
