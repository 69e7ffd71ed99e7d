/*
 * Holds an options tab and a settings object; Start does nothing.
 */
using UnityEngine;
using MelriLor.UI;

public class UiTitleSettingsManager : MonoBehaviour
{
    public UITab OptionsTab;
    public GameObject Settings;

	void Start ()
    {
        
	}
}
