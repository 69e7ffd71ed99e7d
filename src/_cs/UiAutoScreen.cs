using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiAutoScreen : MonoBehaviour
{
	public UiBackButton BackButton;

	public UiChangeSceneButton ChangeScenePrefab;

	public Canvas AutoCanvas;

    public GameObject PopupInputBlocker;

	public Text TitleText;

    public bool IsPopUpScreen;

	public string[] LinkedScreens; // set by programmers so screens can show the links to the same

	private int CachedLinksHash;

	private int CachedNumLinks;

	public string MySceneName;

	// Cached changed scene buttons so we can destroy them when LinkedScreens gets modified
	private System.Collections.Generic.List<UiChangeSceneButton> ChangeSceneButtons;

	// Use this for initialization
	private void Start()
	{
		TitleText.text = MySceneName;
	}

	// Update is called once per frame
	private void Update()
	{
		// Don't do this if we're in Play Mode
		if (Application.isPlaying) {
			return;
		}

		// Dynamic updating for switching scenes in the editor outside of this script
		if (MySceneName != SceneManager.GetActiveScene().name) {
			MySceneName = SceneManager.GetActiveScene().name;
			TitleText.text = MySceneName;
		}

		// Set the Text position (Done here rather than start() because screen size may not be correct at start()
        TitleText.transform.localPosition = new Vector2(
            0, Screen.height * 0.4f - (IsPopUpScreen ? 50 : 0));
        PopupInputBlocker.SetActive(IsPopUpScreen);

		// Dynamically refresh the buttons if we detect LinkedScreens chanegs
		if (LinkedScreens != null) {
			int hash = GetLinksHash();
			if (CachedNumLinks != LinkedScreens.Length || CachedLinksHash != hash) {
				if (ChangeSceneButtons == null) {
					ChangeSceneButtons = new System.Collections.Generic.List<UiChangeSceneButton>();
					var foundButtons = AutoCanvas.GetComponentsInChildren<UiChangeSceneButton>();
					for (int i = 0; i < foundButtons.Length; i++) {
						ChangeSceneButtons.Add(foundButtons[i]);
					}
				}
				CachedNumLinks = LinkedScreens.Length;
				CachedLinksHash = hash;
				if (ChangeSceneButtons.Count != CachedNumLinks) {
					UpdateNumButtons();
				}
				for (int i = 0; i < CachedNumLinks; i++) {
					UiChangeSceneButton uiChangeSceneButton = ChangeSceneButtons[CachedNumLinks - i - 1];// Count down the list because Start biases to earlier ones
					uiChangeSceneButton.SetSceneLink(LinkedScreens[i]);
				}
			}
		}
	}

	private void UpdateNumButtons()
	{
		if (ChangeSceneButtons.Count > CachedNumLinks) {
			while (ChangeSceneButtons.Count > CachedNumLinks) {
				int index = ChangeSceneButtons.Count - 1;
				UiChangeSceneButton button = ChangeSceneButtons[index];
				ChangeSceneButtons.RemoveAt(index);
				DestroyImmediate(button.gameObject);
			}
		} else {
			while (ChangeSceneButtons.Count < CachedNumLinks) {
				int index = ChangeSceneButtons.Count;
				UiChangeSceneButton btn = Instantiate(ChangeScenePrefab);
				btn.transform.parent = AutoCanvas.transform;
				btn.name = "ChangeSceneButton" + index;
				btn.transform.position = new Vector3(10, 10 + (index * 30), 0);// Set position here so they can be deleted / added without screwing up scene positioning
				ChangeSceneButtons.Add(btn);
			}
		}
	}

	private int GetLinksHash()
	{
		int hash = 0;
		for (int i = 0; i < LinkedScreens.Length; i++) {
			hash += GetStringHash(LinkedScreens[i]);
		}
		return hash;
	}

	private int GetStringHash(string theString)
	{
		int hash = 0;
		for (int i = 0; i < theString.Length; i++) {
			hash += theString[i].GetHashCode();
		}
		return hash;
	}
}
