using System;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.FenbeLio.AppIntegration
{
    /// <summary>
    /// What the player is told when the server refuses this version of the game: a title, a body, a button
    /// and the store link the button opens. A game overrides the texts with its own. OnUpgradeRequired
    /// is called when the server asks for the upgrade; the game shows the prompt from UpgradeRequested.
    /// </summary>
    public class ForceUpgradeHandler
    {
        public virtual string Title
        {
            get { return "Update required"; }
        }

        public virtual string Body
        {
            get { return "A new version of the game is out. Please update to keep playing."; }
        }

        public virtual string Button
        {
            get { return "Update"; }
        }

        public virtual string URL
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// True once the server has asked for a newer version; it stays so until the game restarts.
        /// </summary>
        public bool IsUpgradeRequired { get; private set; }

        /// <summary>
        /// Raised the first time the server asks for a newer version.
        /// </summary>
        public event Action<ForceUpgradeHandler> UpgradeRequested;

        public void OnUpgradeRequired()
        {
            if (IsUpgradeRequired)
            {
                return;
            }

            IsUpgradeRequired = true;
            Log.Warning("FENBELIO: {0} - {1}", Title, Body);
            if (UpgradeRequested != null)
            {
                UpgradeRequested(this);
            }
        }

        /// <summary>
        /// Opens the store page of the game, as the prompt's button does.
        /// </summary>
        public void OpenUpgradeLink()
        {
            if (!string.IsNullOrEmpty(URL))
            {
                Application.OpenURL(URL);
            }
        }
    }
}
