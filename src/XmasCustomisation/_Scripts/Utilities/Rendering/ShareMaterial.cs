/*
 * Replaces every material slot on this Renderer with MaterialSource's first shared material. If
 * the source has a SetMaterialProperties component that has not yet run its Start, the copy waits
 * for the first Update after Initialised turns true. This way the edited material is copied rather
 * than the unedited one.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ShareMaterial : MonoBehaviour {

    public Renderer MaterialSource;

    private SetMaterialProperties m_setProperties;
    private Renderer m_renderer;
    private bool m_updated;
    private Material m_sharedMaterial;

    // Use this for initialization
    void Start() {

        m_renderer = GetComponent<Renderer>();
        m_setProperties = MaterialSource.GetComponent<SetMaterialProperties>();

        if (m_setProperties == null || m_setProperties.Initialised) {
            SetMaterials();
        }
    }

    void Update() {

        if (m_updated == false && m_setProperties.Initialised) {
            SetMaterials();
        }
    }

    private void SetMaterials() {

        m_sharedMaterial = MaterialSource.sharedMaterial;
        Material[] mats = m_renderer.sharedMaterials;
        for (int i = 0; i < mats.Length; i++) {
            mats[i] = m_sharedMaterial;
        }
        m_renderer.sharedMaterials = mats;

        m_updated = true;
    }
}
