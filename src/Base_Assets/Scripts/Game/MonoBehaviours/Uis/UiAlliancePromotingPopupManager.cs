using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UiBackAfterAnimation))]
public class UiAlliancePromotingPopupManager : MonoBehaviour {
    public void OnPromoteClicked()
    {
        StartCoroutine(DoAlliancePromoting());
    }

    IEnumerator DoAlliancePromoting()
    {
        var darkenator = CFUtilities.GetServerRequestDarkenator();
        if (darkenator)
        {
            darkenator.Initialise(true, true, true);
            darkenator.Show();
        }

        var request = new CF.Online.AlliancePromotingRequest();
        yield return StartCoroutine(request.Run());

        if (darkenator)
        {
            darkenator.Hide();
        }

        if (request.IsSuccessful)
        {
            GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();
        }
    }
}
