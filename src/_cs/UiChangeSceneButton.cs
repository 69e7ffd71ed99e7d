using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class UiChangeSceneButton : MonoBehaviour
{
    public string TargetScene;

    public bool UnloadResources;// Not normally required.  Forces Unity to clean up all unused assets from previous scens.  We do this manually in our scene loading workflows.  Its here just in case

    public bool HUDTabButton;

    public void SetSceneLink(UnityEngine.SceneManagement.Scene theScene)
    {
        SetSceneLink(theScene.name); 
    }

    public void SetSceneLink(string theSceneName)
    {
        if (TargetScene == theSceneName) {
            return;
        }
        TargetScene = theSceneName;
        GetComponentInChildren<Text>().text = TargetScene;
    }

    public void ButtonPressed()
    {
        StartCoroutine(DoButtonPressedLogic());
    }

    IEnumerator DoButtonPressedLogic()
    {
        yield return 0;
        yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending(TargetScene));
        // I wanted to find a way to spot if this is a scene we need to load additively
        if (TargetScene.ToLower().IndexOf("popup") >= 0) {
            AppManager.TransitionManager.ShowPopup(TargetScene);
        } else {
            AppManager.TransitionManager.ChangeToScreen(TargetScene, UnloadResources, HUDTabButton);
        }
    }
}
