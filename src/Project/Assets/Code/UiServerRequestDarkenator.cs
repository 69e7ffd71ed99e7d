/*
 * Toggles a dimming overlay, an input blocker and a spinner for server requests, and ties showing
 * or hiding its first child to the app's request-in-progress flag.
 */
using UnityEngine;

public class UiServerRequestDarkenator : MonoBehaviour {
    public GameObject Darkenator;
    public GameObject InputBlocker;
    public GameObject Spinner;

    public void Initialise(bool darkinate, bool showSpinner, bool blockInput)
    {
        Darkenator.SetActive(darkinate);
        Spinner.SetActive(showSpinner);
        InputBlocker.SetActive(blockInput);
    }

    public void Show()
    {
        transform.GetChild(0).Show();
        AppManager.AppState.RequestInProgress = true;
    }

    public void Hide()
    {
        transform.GetChild(0).Hide();
        AppManager.AppState.RequestInProgress = false;
    }

    public void SetVisible(bool visible)
    {
        // Unlike Show and Hide, this leaves the request-in-progress flag unchanged.
        transform.GetChild(0).SetVisible(visible);
    }
}
