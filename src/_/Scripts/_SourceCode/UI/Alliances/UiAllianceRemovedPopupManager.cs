/*
 * Shows why the user was removed from an alliance, using the alliance name and a reason number
 * from a kick message. If no message is assigned, Start falls back to the alliance manager's
 * current message.
 */
using MelriLor.FenbeLio;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceRemovedPopupManager : MonoBehaviour
{
    public Text AllianceName;
    public LocaliseText RemoveReason;

    public CFMessage KickMessage;

    void Start()
    {
        if (KickMessage == null)
        {
            KickMessage = AppManager.AllianceManager.CurrentAllianceMessage;
        }

        Populate();
    }

    void Populate()
    {
        if (KickMessage == null)
        {
            return;
        }

        string allianceName = string.Empty;
        Helpers.TryGetTypedValue(KickMessage.Data, "AllianceName", out allianceName);

        int reason;
        Helpers.TryGetNumericValue(KickMessage.Data, "Reason", 3, out reason);

        AllianceName.SetText(allianceName);
        // Reasons count from zero but the keys count from one, so reason 0 gives
        // "Alliances_Reason1".
        RemoveReason.SetKey("Alliances_Reason" + (reason + 1));
    }
}
