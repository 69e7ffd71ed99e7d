using UnityEngine;

/// <summary>
/// Sits on the athlete model prefab: where its head is (to centre portraits on it), whether it
/// wears the helmet, and the animation layer weights that the athlete factory worked out from
/// the athlete's appearance (they drive the material effects), applied again whenever the model
/// is shown.
/// </summary>
public class AthleteModelComponent : MonoBehaviour
{
    #region Editor Fields
    [Tooltip("Locator at the centre of the head")]
    public Transform HeadLocator;

    [Tooltip("Is the helmet shown on this model")]
    public bool HelmetVisible;
    #endregion Editor Fields

    #region Fields
    private float[] m_layerWeights;
    #endregion Fields

    #region Unity Callbacks
    private void OnEnable()
    {
        ApplyLayerWeights();
    }
    #endregion Unity Callbacks

    #region Methods
    /// <summary>
    /// Sets the model up for an athlete, with the factory's animation layer weights (layer 0 is the base layer).
    /// </summary>
    public void Initialise(AthleteDefinition definition, float[] layerWeights)
    {
        m_layerWeights = layerWeights != null ? (float[])layerWeights.Clone() : null;
        gameObject.name = definition != null ? "Athlete " + definition.FullName : "Athlete";
        ApplyLayerWeights();
    }

    private void ApplyLayerWeights()
    {
        Animator animator = GetComponent<Animator>();
        if (animator == null || m_layerWeights == null)
        {
            return;
        }

        for (int i = 1; i < m_layerWeights.Length; ++i)
        {
            animator.SetLayerWeight(i, m_layerWeights[i]);
        }
    }
    #endregion Methods
}
