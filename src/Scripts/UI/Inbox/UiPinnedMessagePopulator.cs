/*
 * Extends the inbox row with a deep link. ParseMessageData also reads a "deeplink" string. When a
 * link is present, Populate labels both button texts "GO" and forces the claim button visible.
 * Pressing the button points the scene button at that target; without a link the press does
 * nothing and never claims.
 */
using System.Collections.Generic;

public class UiPinnedMessagePopulator : UiInboxMessagePopulator
{
    public UiChangeSceneButton ChangeSceneButton;

    private string m_deeplink;

    public override void Populate(CFMessage message)
    {
        base.Populate(message);

        if(m_deeplink != string.Empty)
        {
            ButtonTextRegular.text = "GO";
            ButtonTextCTA.text = "GO";
            ClaimButton.SetActive(true);
        }
    }

    protected override void ParseMessageData(IDictionary<string, object> data)
    {
        base.ParseMessageData(data);

        //Get data specific to the pinned message
        m_deeplink = string.Empty;
        if(data.ContainsKey("deeplink"))
        {
            m_deeplink = data["deeplink"] as string;
        }
    }

    public override void OnClaimButtonPressed()
    {
        if(m_deeplink != string.Empty)
        {
            ChangeSceneButton.TargetScene = m_deeplink;
            ChangeSceneButton.ButtonPressed();
        }
    }
}
