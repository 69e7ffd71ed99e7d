/*
 * Fills an error popup from the app state's current ErrorContext and runs that context's button
 * actions after the popup has closed. Populate sets the texts, button visibility, the user ID and
 * the error code. A button press records which button was used and starts the back animation.
 * CloseAnimFinished then waits a frame and invokes the matching ActionOnButton01 or
 * ActionOnButton02. The pressed flags are cleared only in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class ErrorPopupManager : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        m_button01Pressed = false;
        m_button02Pressed = false;

        Populate();
    }

    public void Populate()
    {
        ErrorContext theContext = AppManager.AppState.CurrentErrorContext;

        // Can't be bothered to work out how this has managed to break
        // So just fall back on opening the thing we want to open
        if (theContext == null)
        {
            // With no context, the popup shows an offline error instead of failing on null.
            theContext = ErrorContext.CreateOfflineContext(null, true);
        }

        if (theContext.MessageKey == null)
        {
            // A context without a message key shows its English default text.
            DescriptionText.OverrideText = theContext.DefaultEnglishString;
        }
        else
        {
            UIExtensions.SetKey(DescriptionText, theContext.MessageKey);

            // If we don't have any text in our lang db, then set override text
            // This gets set during a database reload sequence, so if the game is playing, it should be gucci
            if ((AppManager.DatabaseManager.LanguageDatabase == null) ||
                (AppManager.DatabaseManager.LanguageDatabase.Count == 0))
            {
                DescriptionText.OverrideText = theContext.DefaultEnglishString;
            }
        }

        UIExtensions.SetVisible(Button01, theContext.ShowButton1);
        UIExtensions.SetVisible(Button02, theContext.ShowButton2);

        UIExtensions.SetKey(TitleText, theContext.TitleKey);

        if ((AppManager.DatabaseManager.LanguageDatabase == null) ||
            (AppManager.DatabaseManager.LanguageDatabase.Count == 0))
        {
            // Without language data, the title falls back to the fixed word "ERROR".
            TitleText.OverrideText = "ERROR";
        }

        UIExtensions.SetVisible(NoWifiSymbol, theContext.ShowNoWifiIcon);

        if (theContext.ShowButton1)
        {
            UIExtensions.SetKey(Button01Text, theContext.Button01Key);
        }

        if (theContext.ShowButton2)
        {
            UIExtensions.SetKey(Button02Text, theContext.Button02Key);
        }

        UIExtensions.SetKey(Button01Text, theContext.Button01Key);
        UIExtensions.SetKey(Button02Text, theContext.Button02Key);
        UIExtensions.SetVisible(Button02, theContext.ShowButton2);

        // The app user's ID is shown when it is positive. Otherwise the user service's FenbeLioID
        // is tried, and the label is hidden when there is no current user or neither ID is
        // positive.
        if (AppManager.User.ID > 0L)
        {
            UIExtensions.Show(FenbeLioText);
            UIExtensions.SetText(FenbeLioText, string.Format("MelriLorPlus: {0}", AppManager.User.ID.ToString()));
        }
        else
        {
            var userService = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>();

            if (userService.CurrentUser != null && userService.CurrentUser.FenbeLioID > 0L)
            {
                UIExtensions.Show(FenbeLioText);
                UIExtensions.SetText(FenbeLioText,
                    string.Format("MelriLorPlus: {0}", userService.CurrentUser.FenbeLioID.ToString()));
            }
            else
            {
                UIExtensions.Hide(FenbeLioText);
            }
        }

        // Include the error code
        if (theContext.ShowErrorCode)
        {
            UIExtensions.Show(ErrorCodeText);
            UIExtensions.SetText(ErrorCodeText, string.Format("Code: {0}", theContext.ErrorCode.ToString()));
        }
        else
        {
            UIExtensions.Hide(ErrorCodeText);
        }
    }

    public void OnButton01Pressed()
    {
        // Only the flag is set here; the action runs later from DoAction, after the close
        // animation.
        m_button01Pressed = true;
        BackAnimation.OnBackButtonPressed();
    }

    public void OnButton02Pressed()
    {
        m_button02Pressed = true;
        BackAnimation.OnBackButtonPressed();
    }

    public void CloseAnimFinished()
    {
        StartCoroutine(DoAction());
    }

    private IEnumerator DoAction()
    {
        // Waits one frame before running any action.
        yield return 0;

        // The context is read again at close time, so if a different context was set after
        // Populate, that context supplies the actions that run.
        ErrorContext theContext = AppManager.AppState.CurrentErrorContext;

        if (theContext == null)
        {
            yield break;
        }

        // The flags are checked independently, so if both buttons were pressed before closing,
        // action 1 runs and then action 2.
        if (m_button01Pressed)
        {
            if (theContext.ActionOnButton01 != null)
            {
                theContext.ActionOnButton01.Invoke();
            }
        }

        if (m_button02Pressed)
        {
            if (theContext.ActionOnButton02 != null)
            {
                theContext.ActionOnButton02.Invoke();
            }
        }
    }

    #region EditorFields
    public UiBackAfterAnimation BackAnimation;

    public LocaliseText DescriptionText;
    public LocaliseText TitleText;

    public GameObject Button01;
    public GameObject Button02;

    public LocaliseText Button01Text;
    public LocaliseText Button02Text;

    public Text ErrorCodeText;

    public Text FenbeLioText;

    public GameObject NoWifiSymbol;
    #endregion

    #region Private Fields
    private bool m_button01Pressed;
    private bool m_button02Pressed;
    #endregion
}
