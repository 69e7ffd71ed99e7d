/*
 * Drives a rate-the-game popup made of three panels. It opens on the quick question: thumbs up
 * leads to the rate panel and thumbs down to the feedback panel. Button callbacks write outcomes
 * under the "rg:rgs" key in the tracking storage and then close the popup through the back-button
 * component. Each Show method activates one panel and deactivates the other two, so only one panel
 * is visible at a time.
 */
using UnityEngine;


public class UiRateGamePopupManager : MonoBehaviour
{
    public UiBackAfterAnimation UiBackButton;

    public GameObject QuickQuestionObj;
    public GameObject RateGameObj;
    public GameObject GiveFeedbackObj;

    // Use this for initialization
    void Start()
    {
        ShowQuickQuestion();
    }

    public void ThumbsUpCallback()
    {
        ShowRateGame();
    }

    public void ThumbsDownCallback()
    {
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        storage.SetInt("rg:rgs", 2);
        ShowGiveFeedback();
    }

    public void GiveFeedbackNoThanksCallback()
    {
        ClosePopup();
    }

    public void RateGameNoThanksCallback()
    {
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        int noThanksCount = storage.GetInt("rg:ntc", 0);
        // A stored count of 2 or more also writes state 2. With a count of 0 or 1, the popup only
        // closes.
        if (noThanksCount > 1)
        {
            storage.SetInt("rg:rgs", 2);
        }
        ClosePopup();
    }

    public void ContactUsCallback()
    {
        CFUtilities.ShowSupportPage();
        ClosePopup();
    }

    public void RateNowCallback()
    {
        // Opens the store page before recording state 1 and closing.
        Application.OpenURL("market://details?id=com.melrilor.cf.play");
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        storage.SetInt("rg:rgs", 1);
        ClosePopup();
    }

    // Internal methods ///////////////
    void ShowQuickQuestion()
    {
        QuickQuestionObj.SetActive(true);
        RateGameObj.SetActive(false);
        GiveFeedbackObj.SetActive(false);
    }

    void ShowRateGame()
    {
        RateGameObj.SetActive(true);
        QuickQuestionObj.SetActive(false);
        GiveFeedbackObj.SetActive(false);
    }

    void ShowGiveFeedback()
    {
        RateGameObj.SetActive(false);
        QuickQuestionObj.SetActive(false);
        GiveFeedbackObj.SetActive(true);
    }

    void ClosePopup()
    {
        // Dismisses the popup through the back-button handler instead of deactivating panels here.
        UiBackButton.OnBackButtonPressed();
    }
}
