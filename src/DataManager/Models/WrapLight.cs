/*
 * Hands its serialized light to the athlete factory during play and withdraws it on disable; in
 * edit mode too, it zeroes the light's culling mask so the light affects no layers.
 */
using UnityEngine;
using MelriLor;

[ExecuteInEditMode]
public class WrapLight : MonoBehaviour
{
    [SerializeField]
    private Light m_light;

    void OnEnable()
    {
        if(Application.isPlaying && AppManager.AthleteFactory != null)
        {
            AppManager.AthleteFactory.WrapLight = m_light;
        }

        if(m_light!= null)
        {
            m_light.cullingMask = 0;
        }
    }

    void OnDisable()
    {
        if(Application.isPlaying && AppManager.Exists)
        {
            // Clears the factory slot only while it still holds this light, so a light that
            // another instance registered later is left alone.
            if(AppManager.AthleteFactory.WrapLight == m_light)
            {
                AppManager.AthleteFactory.WrapLight = null;
            }
        }   
    }
}
