/*
 * Name entry screen. Start fills the input with the current team name, or leaves it blank and
 * hides the exit and confirm buttons at NUF step 5. Input is cleaned and upper-cased as it is
 * edited, and the confirm button shows only while text remains. ChangeName runs a coroutine that
 * checks the network, sets the name locally, sends a request unless debug mode is on, and plays
 * the exit animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UiNameChangeManager : MonoBehaviour
{
    public InputField NameInputField;
    public Animator Animator;
    [SerializeField] private Button m_exitButton;
    [SerializeField] private Button m_confirmButton;

    private void Start()
    {
        if (NameInputField != null)
        {
            if (AppManager.User.NufStep == 5)
            {
                NameInputField.text = string.Empty;
                m_exitButton.gameObject.SetActive(false);
                m_confirmButton.gameObject.SetActive(false);
            }
            else
            {
                NameInputField.text = AppManager.User.Name;
            }
            NameInputField.ActivateInputField();
        }
    }

    public void ChangeName()
    {
        StartCoroutine(DoChangeName());
    }

    private IEnumerator DoChangeName()
    {
        string chosenName = NameInputField.text.Trim();

        // A name made only of spaces trims to empty and is dropped without any feedback.
        if (chosenName.Length == 0)
            yield break;

        yield return null;

        if (MelriLor.Core.NetworkState.CurrentState == MelriLor.Core.NetworkState.State.Offline)
        {
            // The error context gets ChangeName as its retry action; the flag is true only once
            // the NUF is finished, meaning the step is below 0.
            AppManager.AppState.CurrentErrorContext = ErrorContext.CreateOfflineContext(ChangeName, (AppManager.User.NufStep < 0));
            UiTransitionManager transition = AppManager.TransitionManager;
            // The error popup is held back until any scene load in progress has finished.
            while (transition.LoadInProgress)
                yield return null;
            transition.ShowPopup("GenericErrorPopup");
            yield break;
        }

        // The name is stored locally before the server request is started, and the request's
        // result is not awaited.
        AppManager.User.SetTeamName(chosenName);

        if (!AppManager.Instance.DebugMode)
        {
            CF.Online.ChangeNameRequest request = new CF.Online.ChangeNameRequest();
            StartCoroutine(request.Run());
        }

        if(Animator != null)
        {
            Animator.SetTrigger("Exit");
        }
    }

    public void ValidateNameInput(InputField input)
    {
        // The cleaned text is written back into the field, so the length check below sees the
        // filtered result.
        input.text = CFUtilities.ValidateInput(input.text, false).ToUpper();

        if (input.text.Length == 0)
        {
            m_confirmButton.gameObject.SetActive(false);
        }
        else
        {
            m_confirmButton.gameObject.SetActive(true);
        }
    }

    public void OnExitPressed()
    {
        if (Animator != null)
        {
            Animator.SetTrigger("Exit");
        }
    }
}
