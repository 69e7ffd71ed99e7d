/*
 * Debug menu that lets QA edit wallet currencies through its child rows and send the changes to
 * the server. Initialise gathers the rows once. ClearInput runs when the menu is enabled after a
 * manager is set and after every server sync, and it repopulates each row from the user's wallet.
 * UploadWallet sends only the rows whose mode was changed.
 */
using System.Collections.Generic;
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class DebugWalletMenu : DebugBaseMenu
{
    private DebugWalletRow[] m_walletRows;

    private void OnEnable()
    {
        if (manager != null)
        {
            ClearInput();
        }
    }

    public override void Initialise(QAScreenManager manager)
    {
        base.Initialise(manager);

        m_walletRows = GetComponentsInChildren<DebugWalletRow>();
    }

    /// <summary>
    /// The incoming data is not read; the rows are refreshed from user.Wallet instead.
    /// </summary>
    public override void SyncWithServer(IDictionary<string, object> data)
    {
        ClearInput();
    }

    public void ClearInput()
    {
        for (int row = 0; row < m_walletRows.Length; ++row)
        {
            m_walletRows[row].Populate(user.Wallet);
        }
    }

    public void UploadWallet()
    {
        var walletData = new Dictionary<string, object>();
        bool modified = false;
        for (int row = 0; row < m_walletRows.Length; ++row)
        {
            DebugWalletRow currencyRow = m_walletRows[row];
            // Mode 0 means unchanged. For example, a Soft row in add mode contributes "sc" with
            // its NewValue, giving {"wallet": {"sc": value}}.
            if (currencyRow.ModifyMode > 0)
            {
                walletData[currencyRow.WalletKey] = currencyRow.NewValue;
                modified = true;
            }
        }

        if (modified)
        {
            Dictionary<string, object> updatedWalletData = new Dictionary<string, object>();
            updatedWalletData["wallet"] = walletData;

            UpdateUser(updatedWalletData, null);
        }
        else
        {
            // With no row changed, nothing is sent and only the status text is updated.
            manager.StatusText.SetText("No Changes to Upload");
        }
    }
}
