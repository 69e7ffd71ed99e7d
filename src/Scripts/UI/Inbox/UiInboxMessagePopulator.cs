/*
 * Renders one inbox message with its title, a body plus reward summary, a character image, a claim
 * button and a live expiry countdown. Populate marks the message seen and stores its expiry and
 * GUID. It then calls ParseMessageData to fill the m_ fields from the message's data dictionary,
 * and only after that sets the text, button and image from those fields, so overrides of
 * ParseMessageData run inside Populate. Update recomputes the time left from the server time
 * service every frame and hides the timer once it runs out, or always for tip messages. Claiming
 * forwards the stored GUID to the inbox manager.
 */
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiInboxMessagePopulator : UiPopulator
{
    /// <summary>
    /// Timer icon tag followed by the formatted remaining time.
    /// </summary>
    private const string TimerTextFormat = "<img=timer/> {0}";

    public SmartText TimerText;
    public GameObject TimerContainer;
    public Text TitleText;
    public SmartText BodyText;
    public Text ButtonTextRegular;
    public Text ButtonTextCTA;
    public GameObject ClaimButton;

    /// <summary>
    /// Expiry in the same units as ComputedCurrentServerTimeRaw, since TimeToExpiry subtracts the
    /// two directly.
    /// </summary>
    private long m_expiry;
    private string m_messageGuid;
    private string m_title;
    private string m_messageBody;
    private string m_reward;
    private string m_messageButton;
    /// <summary>
    /// Cleared by Populate for tip messages, which keeps the countdown hidden even while time
    /// remains.
    /// </summary>
    private bool m_canShowTimer = true;

    /// <summary>
    /// InboxImages and InboxImageMappings are parallel: mapping i names the character whose image
    /// is InboxImages[i], and index 0 is the fallback.
    /// </summary>
    public GameObject[] InboxImages;
    public string[] InboxImageMappings;

    private string m_character;

    public override void Populate<T>(T content)
    {
        Populate(content as CFMessage);
    }

    public virtual void Populate(CFMessage message)
    {
        // The content must be a non-null CFMessage; it is marked seen as soon as it is displayed.
        message.IsSeen = true;
        m_expiry = message.ExpiryTime;
        m_messageGuid = message.GUID;

        ParseMessageData(message.Data);

        LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;

        // Title and body are looked up as language keys when they exist, otherwise shown as raw
        // text; the title is then upper-cased.
        TitleText.text = Localise(ldb, m_title);
        TitleText.text = TitleText.text.ToUpper();
        BodyText.text = Localise(ldb, m_messageBody);
        // The reward summary from ParseMessageData goes on its own line under the body.
        if(!string.IsNullOrEmpty(m_reward))
        {
            BodyText.text = BodyText.text + "\n" + m_reward;
        }

        SetClaimButtonState(message);

        DisableImages();
        // A character name with no mapping also lands on image 0 through GetCharacterIndex.
        if (!string.IsNullOrEmpty(m_character))
        {
            int index = GetCharacterIndex(m_character);
            InboxImages[index].Show();
        }
        else
        {
            InboxImages[0].Show();
        }

        m_canShowTimer = !(message.MessageType == CFInboxMessageType.InboxTip);
    }

    /// <summary>
    /// Missing text keys become empty strings. The reward string gets " +&lt;icon&gt;N" appended
    /// for each positive numeric field. Long and short key names map to the same icons, and both
    /// are added if both are present. For example, sc=500 and pc=20 give " +&lt;img=silver1/&gt;500
    /// +&lt;img=gold1/&gt;20".
    /// </summary>
    protected virtual void ParseMessageData(IDictionary<string, object> data)
    {
        if (data.ContainsKey("title")) { m_title = data["title"] as string; }
        else { m_title = string.Empty; }

        if (data.ContainsKey("text")) { m_messageBody = data["text"] as string; }
        else { m_messageBody = string.Empty; }

        if (data.ContainsKey("button")) { m_messageButton = data["button"] as string; }
        else { m_messageButton = string.Empty;}

        if (data.ContainsKey("character")) { m_character = data["character"] as string; }
        else { m_character = string.Empty; }

        m_reward = string.Empty;
        // Shared across all checks; a value is used only when TryGetNumericValue returns true and
        // the value is above zero.
        int numericValue = 0;

        // Currency
        if (CFUtilities.TryGetNumericValue(data, "SoftCurrency", ref numericValue) && numericValue > 0)
        {
            m_reward += string.Format(" +<img=silver1/>{0:N0}", numericValue); 
        }
        
        if (CFUtilities.TryGetNumericValue(data, "PremiumCurrency", ref numericValue) && numericValue > 0)
        {
            m_reward += string.Format(" +<img=gold1/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "TrainingPoints", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=training1/>{0:N0}", numericValue); 
        }
        
        if (CFUtilities.TryGetNumericValue(data, "RecruitPoints", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=legend/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "GachaToken1", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=token5/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "NewTalentToken", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=talent/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "sc", ref numericValue) && numericValue > 0)
        {
            m_reward += string.Format(" +<img=silver1/>{0:N0}", numericValue); 
        }
        
        if (CFUtilities.TryGetNumericValue(data, "pc", ref numericValue) && numericValue > 0)
        {
            m_reward += string.Format(" +<img=gold1/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "tp", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=training1/>{0:N0}", numericValue); 
        }
        
        if (CFUtilities.TryGetNumericValue(data, "rp", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=legend/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "tokens", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=token5/>{0:N0}", numericValue); 
        }

        if (CFUtilities.TryGetNumericValue(data, "talent", ref numericValue) && numericValue > 0)
        { 
            m_reward += string.Format(" +<img=talent/>{0:N0}", numericValue); 
        }

        // Both keys must be present. Effect 0 to 3 picks the gold, silver, training or legend
        // icon, and any other effect adds nothing. If effect fails to parse it stays 0 and counts
        // as gold. For example, effect 1 with amount 250 appends " +<img=silver1/>250".
        if (data.ContainsKey("effect") && data.ContainsKey("amount"))
        {
            int effect = 0;
            int amount = 0;
            CFUtilities.TryGetNumericValue(data, "effect", ref effect);
            CFUtilities.TryGetNumericValue(data, "amount", ref amount);
            if (amount > 0)
            {
                switch (effect)
                {
                case 0:
                    m_reward += string.Format(" +<img=gold1/>{0:N0}", amount);
                    break;
                case 1:
                    m_reward += string.Format(" +<img=silver1/>{0:N0}", amount);
                    break;
                case 2:
                    m_reward += string.Format(" +<img=training1/>{0:N0}", amount);
                    break;
                case 3:
                    m_reward += string.Format(" +<img=legend/>{0:N0}", amount);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// When time left is zero or below, the container is hidden and the text keeps its last value.
    /// </summary>
    void Update()
    {
        int timeLeft = TimeToExpiry();
        TimerContainer.SetActive(m_canShowTimer && (timeLeft > 0));

        if (timeLeft > 0)
        {
            TimerText.text = string.Format(TimerTextFormat, CFUtilities.GetFormattedTimeRemaining(timeLeft));
        }
    }

    /// <summary>
    /// Returns expiry minus current server time, cast to int; for example, expiry 1000 at server
    /// time 940 gives 60. Without a time service it returns -1, which hides the timer.
    /// </summary>
    private int TimeToExpiry()
    {
        TimeService serverTimer = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
        if (serverTimer != null)
        {
            return (int)(m_expiry - serverTimer.ComputedCurrentServerTimeRaw);
        }
        return -1;
    }

    /// <summary>
    /// Claims by the GUID stored in Populate; subclasses can replace this behaviour.
    /// </summary>
    public virtual void OnClaimButtonPressed()
    {
        AppManager.InboxManager.ClaimMessage(m_messageGuid);
    }

    /// <summary>
    /// Returns the text unchanged when there is no database or the key is unknown, so raw strings
    /// from message data display as they are.
    /// </summary>
    private string Localise(LanguageDatabase ldb, string text)
    {
        if (ldb == null || !ldb.HasKey(text))
        {
            return text;
        }

        return ldb.Translate(text);
    }

    /// <summary>
    /// Linear search that returns the first matching index, or 0 when no mapping matches.
    /// </summary>
    private int GetCharacterIndex(string character)
    {
        for (int i = 0; i < InboxImageMappings.Length; ++i)
        {
            if (InboxImageMappings[i] == character)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Every non-null image is deactivated so that only the one chosen afterwards is visible.
    /// </summary>
    private void DisableImages()
    {
        for (int i = 0; i < InboxImages.Length; ++i)
        {
            if (InboxImages[i] != null)
            {
                InboxImages[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// The button label uses the message's own button key, or "Inbox_Collect" when none was given.
    /// The button is shown only when message.Message exists and either its recipient type is not
    /// App or its type is RewardGacha or ProductEventGacha.
    /// </summary>
    private void SetClaimButtonState(CFMessage message)
    {
        LanguageDatabase ldb = AppManager.DatabaseManager.LanguageDatabase;

        // Button text
        if (string.IsNullOrEmpty(m_messageButton))
        {
            ButtonTextRegular.text = Localise(ldb,"Inbox_Collect");
        }
        else
        {
            ButtonTextRegular.text = Localise(ldb,m_messageButton);
        }
        
        // Button visibility
        ClaimButton.SetActive(message.Message != null && (message.Message.RecipientType != Message.MessageRecipientType.App || message.Message.Type == (int)CFInboxMessageType.RewardGacha || message.Message.Type == (int)CFInboxMessageType.ProductEventGacha));
    }

}
