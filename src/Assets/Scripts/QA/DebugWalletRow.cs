/*
 * One editable wallet row shows a currency's current amount, takes a number and a mode, and
 * previews the resulting amount. Populate reads the value from the wallet and resets the input and
 * mode. Input and dropdown changes both feed RefreshNewValue, and the wallet menu reads its
 * NewValue, ModifyMode and WalletKey when uploading.
 */
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class DebugWalletRow : MonoBehaviour
{
    public Text LabelText;
    public SmartText CurrentValueText;
    public SmartText NewValueText;

    public InputField InputField;
    public Dropdown ModeDropdown;

    public int CurrentValue { get; private set; }
    public int NewValue { get; private set; }
    public int ModifyMode { get; private set; }

    public Currencies Currency;

    private int m_inputValue;

    /// <summary>
    /// Each currency has three entries, in Currencies order: a display label, a rich-text format
    /// for the amount and the wallet key used on upload.
    /// </summary>
    private readonly string[] CURRENCY_FORMATS = new string[]
    {
        "Premium Currency", "<img=gold1/> {0:N0}", "pc",
        "Soft Currency", "<img=silver1/> {0:N0}", "sc",
        "Training Points", "<img=training/> {0:N0}", "tp",
        "Recruit Points", "<img=legend/> {0:N0}", "rp",
        "Scout Tickets", "<img=token3/> {0:N0}", "gt1",
        "New Talent Tokens", "<img=talent/> {0:N0}", "ntt",
        "Pep Talk 0", "<img=pt0/> {0:N0}", "pt0",
        "Pep Talk 1", "<img=pt1/> {0:N0}", "pt1",
        "Pep Talk 2", "<img=pt2/> {0:N0}", "pt2",
        "Pep Talk 3", "<img=pt3/> {0:N0}", "pt3",
        "Pep Talk 4", "<img=pt4/> {0:N0}", "pt4",
        "Pep Talk 5", "<img=pt5/> {0:N0}", "pt5",
        "Pep Talk 6", "<img=pt6/> {0:N0}", "pt6",
        "Pep Talk 7", "<img=pt7/> {0:N0}", "pt7",
        "Pep Talk 8", "<img=pt8/> {0:N0}", "pt8",
    };

    public string WalletKey
    {
        // For example, Soft is 1, so the key is read from index 1 * 3 + 2 = 5, giving "sc".
        get { return CURRENCY_FORMATS[((int)Currency) * 3 + 2]; }
    }

    public enum Currencies
    {
        Premium,
        Soft,
        TrainingPoints,
        RecruitPoints,
        PremiumScout,
        NewTalent,

        PepTalk_0,
        PepTalk_1,
        PepTalk_2,
        PepTalk_3,
        PepTalk_4,
        PepTalk_5,
        PepTalk_6,
        PepTalk_7,
        PepTalk_8
    }

    public void Populate(CFWallet wallet)
    {
        int currency = (int)Currency;
        // The first six values are passed by number as CurrencyType, and PepTalk_0 to PepTalk_8 (6
        // to 14) read pep talk slots 0 to 8.
        if ((int)currency < 6)
        {
            CurrentValue = wallet.GetCurrency((CurrencyType)currency);
        }
        else
        {
            CurrentValue = wallet.PepTalks(currency - 6);
        }

        m_inputValue = 0;
        NewValue = CurrentValue;
        ModifyMode = 0;

        CurrentValueText.SetText(string.Format(CURRENCY_FORMATS[currency * 3 + 1], CurrentValue));
        InputField.SetText(string.Empty);

        if (ModeDropdown != null)
        {
            // Assigning a different value raises the dropdown's change event, but assigning 0 when
            // it is already 0 raises none, so the refresh is called directly.
            if (ModeDropdown.value != 0)
            {
                ModeDropdown.value = 0;
            }
            else
            {
                OnDropdownChanged(0);
            }
        }
    }

    public void OnInputChanged()
    {
        if (string.IsNullOrEmpty(InputField.text))
        {
            m_inputValue = 0;
        }
        else
        {
            // A failed parse sets m_inputValue to 0, so non-numeric text acts like empty input.
            int.TryParse(InputField.text, out m_inputValue);
        }

        RefreshNewValue();
    }

    public void OnDropdownChanged(int value)
    {
        ModifyMode = value;
        RefreshNewValue();
    }

    public void RefreshNewValue()
    {
        // Mode 1 sets the amount, 2 adds to it and 3 subtracts from it, while 0 and any other
        // value keep the current amount.
        switch (ModifyMode)
        {
            case 1:
                NewValue = m_inputValue;
                break;
            case 2:
                NewValue = CurrentValue + m_inputValue;
                break;
            case 3:
                NewValue = CurrentValue - m_inputValue;
                break;
            default:
                NewValue = CurrentValue;
                break;
        }

        // For example, current 5 with input 8 in mode 3 gives -3, which is stored as 0.
        if (NewValue < 0)
        {
            NewValue = 0;
        }
        
        // Pep talk amounts are capped at 3, so current 2 plus 4 gives 6, which is stored as 3.
        if ((int)Currency >= 6)
        {
            if (NewValue > 3)
            {
                NewValue = 3;
            }
        }

        NewValueText.SetText(string.Format(CURRENCY_FORMATS[(int) Currency * 3 + 1], NewValue));
    }

    public void Clear()
    {
        InputField.SetText(string.Empty);
        if (ModeDropdown != null)
        {
            ModeDropdown.value = 0;
        }
    }
}
