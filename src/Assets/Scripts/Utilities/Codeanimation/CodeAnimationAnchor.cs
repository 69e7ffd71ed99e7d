/*
 * Marks a scene point that code-driven animations read from, exposing position, scale, alpha and
 * rotation through GetAnchorVariable. Start registers the anchor with CodeAnimationStandardCurves,
 * records its Z rotation and hides the object, and OnDestroy deregisters it. An anchor can also
 * point at another anchor through the redirection field.
 */
using UnityEngine;
using System;

public class CodeAnimationAnchor : MonoBehaviour {
    public enum AnchorField {
        PosX = 0,
        PosY = 1,
        ScaleX = 2,
        ScaleY = 3,
        Alpha = 4,
        Rotation = 5,
        NUM_FIELDS = 6
    }

    private float m_myRotation;

    private CodeAnimationAnchor m_redirectionAnchor;
    public CodeAnimationAnchor RedirectionAnchor { get { return m_redirectionAnchor; } }

    [Range(0f, 1f)]
    public float Alpha = 1.0f;
    
    private void Start() {
        CodeAnimationStandardCurves.RegisterAnchor(this);
        // Rotation is captured only once, here, so later turns are not reported, whereas position
        // and scale are read live.
        m_myRotation = gameObject.transform.eulerAngles.z;
        AutoHide();
    }

    private void OnDestroy() {
        CodeAnimationStandardCurves.DeregisterAnchor(this);
    }

    public void SetRedirectionAnchor(CodeAnimationAnchor redirectTo) {
        m_redirectionAnchor = redirectTo;
    }

    /// <summary>
    /// Falls back to this anchor when no redirection is set.
    /// </summary>
    public CodeAnimationAnchor GetRedirectionAnchorIfAny() {
        if (m_redirectionAnchor != null)
            return m_redirectionAnchor;
        return this;
    }

    public void RedirectToOtherAnchor(CodeAnimationAnchor otherAnchor) {
        m_redirectionAnchor = otherAnchor;
    }

    virtual public void AutoHide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Any unlisted value, including NUM_FIELDS, yields 0.
    /// </summary>
    virtual public float GetAnchorVariable(AnchorField theField) {
        switch (theField) {
            case AnchorField.PosX:      return gameObject.transform.position.x;
            case AnchorField.PosY:      return gameObject.transform.position.y;
            case AnchorField.ScaleX:    return gameObject.transform.localScale.x;
            case AnchorField.ScaleY:    return gameObject.transform.localScale.y;
            case AnchorField.Alpha:     return Alpha;
            case AnchorField.Rotation:  return m_myRotation;
            default:                    return 0.0f;
        }
    }
}
