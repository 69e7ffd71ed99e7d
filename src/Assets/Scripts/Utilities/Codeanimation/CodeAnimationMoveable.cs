/*
 * Drives a GameObject's position, scale, canvas alpha and Z rotation from one anchor's values
 * toward another's over a set time, with each field following its own AnimationCurve.
 * AnimateMoveable stores a start value, a target value and a curve for each field in
 * MoveableVariable slots indexed by AnchorField. Update then advances a normalised time, and
 * ApplyAnimTime writes the lerped values to the transform and the CanvasGroup. Start, stop and
 * anchor registration are all reported to CodeAnimationStandardCurves.
 */
using UnityEngine;
using MelriLor.Core;

public class CodeAnimationMoveable : CodeAnimationAnchor {
    /// <summary>
    /// One animatable field: the value captured at initialisation, the latest applied value, and
    /// the start, target and curve of the current lerp; a null curve means the field is left alone.
    /// </summary>
    public class MoveableVariable {
        public float InitialValue;
        public float CurrentValue;
        public float LerpFromPosition;
        public float LerpToPosition;
        public AnimationCurve LerpCurve;

        public MoveableVariable(float initialValue) {
            InitialValue = initialValue;
            CurrentValue = initialValue;
        }

        /// <summary>
        /// Maps normalised time through the curve, then lerps from start to target; for example, a
        /// curve output of 0.5 with start 0 and target 10 gives 5.
        /// </summary>
        public bool DoUpdate(float lerpValue) {
            if (LerpCurve == null)
                // we're not lerping this bit
                return false;
            CurrentValue = Mathf.Lerp(LerpFromPosition, LerpToPosition, LerpCurve.Evaluate(lerpValue));
            return true;
        }

        /// <summary>
        /// Drops the curve only when the field already sits at its target and the lerp would not
        /// move it, which lets AnimateMoveable skip unchanged fields.
        /// </summary>
        public void ClearLerpCurveIfNoPositionChange() {
            if (CurrentValue == LerpToPosition && LerpFromPosition == LerpToPosition)
                LerpCurve = null;
        }
    }

    public bool SetInactiveWhenAlphaZero = true;
    
    private MoveableVariable[] m_fieldVariables;

    private float m_myZ;
    private CanvasGroup m_myCanvasGroup;

    private bool m_waitingToBeInitialised = true;

    private bool m_isCodeAnimating;
    public bool IsCodeAnimating { get { return m_isCodeAnimating; } }

    private float m_animationTimeNormalised;
    private float m_animationPeriodInverse;

    private bool m_currentValuesDirty;

    private void Start() {
        if (m_waitingToBeInitialised)
            Initialise();
    }

    /// <summary>
    /// The Z position is kept apart because only X and Y are animated; it is written back unchanged
    /// on every position update.
    /// </summary>
    private void Initialise() {
        m_waitingToBeInitialised = false;
        m_myCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        m_fieldVariables = new MoveableVariable[(int)AnchorField.NUM_FIELDS];

        InitFieldVariable(AnchorField.PosX, gameObject.transform.position.x);
        InitFieldVariable(AnchorField.PosY, gameObject.transform.position.y);

        m_myZ = gameObject.transform.position.z;
        
        InitFieldVariable(AnchorField.ScaleX, gameObject.transform.localScale.x);
        InitFieldVariable(AnchorField.ScaleY, gameObject.transform.localScale.y);

        InitFieldVariable(AnchorField.Alpha, Alpha);

        InitFieldVariable(AnchorField.Rotation, gameObject.transform.eulerAngles.z);

        CodeAnimationStandardCurves.RegisterAnchor(this);
    }


    private void InitFieldVariable(AnchorField theField, float theValue) {
        m_fieldVariables[(int)theField] = new MoveableVariable(theValue);
    }

    /// <summary>
    /// Call after something else moves the object, so the next AnimateMoveable resamples
    /// CurrentValue from the transform before using it as a start point.
    /// </summary>
    public void MarkCurrentValuesDirty() {
        m_currentValuesDirty = true;
    }

    private void UpdateCurrentValues() {
        UpdateCurrentValue(AnchorField.PosX, gameObject.transform.position.x);
        UpdateCurrentValue(AnchorField.PosY, gameObject.transform.position.y);
        UpdateCurrentValue(AnchorField.ScaleX, gameObject.transform.localScale.x);
        UpdateCurrentValue(AnchorField.ScaleY, gameObject.transform.localScale.y);
        UpdateCurrentValue(AnchorField.Alpha, Alpha);
        UpdateCurrentValue(AnchorField.Rotation, gameObject.transform.eulerAngles.z);
        m_currentValuesDirty = false;
    }

    private void UpdateCurrentValue(AnchorField theField, float theValue) {
        m_fieldVariables[(int)theField].CurrentValue = theValue;
    }

    /// <summary>
    /// Reports the values captured at Initialise rather than the current ones, so this object used
    /// as an anchor yields its starting layout; Initialise must have run first.
    /// </summary>
    public override float GetAnchorVariable(AnchorField theField) {
        return m_fieldVariables[(int)theField].InitialValue;
    }

    public MoveableVariable GetMoveableVariable(AnchorField theField) {
        return m_fieldVariables[(int)theField];
    }

    public override void AutoHide() {
        // called by CodeAnimationAnchor.Start() so ignore that - we're going to handle this ourselves because we don't know
        // positions until after we've copied them out of the animation curves
    }

    /// <summary>
    /// For example, a 0.5 second duration gives an inverse of 2, so with an AnimDeltaTime of 0.1
    /// time climbs by 0.2 per frame and reaches 1 on the fifth frame. Animating is switched off
    /// before the final ApplyAnimTime so that call can apply the alpha-zero hide.
    /// </summary>
    private void Update() {
        if (m_isCodeAnimating) {
            m_animationTimeNormalised += MatchFlowManager.AnimDeltaTime * m_animationPeriodInverse;
            if (m_animationTimeNormalised >= 1f) {
                m_animationTimeNormalised = 1f;
                SetCodeAnimating(false);
            }
            ApplyAnimTime();
        }
    }

    private void SetCodeAnimating(bool newValue) {
        if (m_isCodeAnimating == newValue)
            return;
        m_isCodeAnimating = newValue;
        CodeAnimationStandardCurves.AddOrSubtractMoveableAnimation(this, m_isCodeAnimating);
    }

    private bool UpdateMoveableVariable(AnchorField theField) {
        MoveableVariable theVariable = GetMoveableVariable(theField);
        if (theVariable.LerpCurve == null)
            // we're not lerping this bit
            return false;

        theVariable.DoUpdate(m_animationTimeNormalised);
        return true;
    }

    private void ApplyAnimTime() {
        // first update the X,Y position
        bool updatedDontDoAnything = false;
        // The update call sits left of the OR so it runs for both X and Y; in the other order,
        // short-circuiting would skip Y once X had updated.
        updatedDontDoAnything = UpdateMoveableVariable(AnchorField.PosX) || updatedDontDoAnything;
        updatedDontDoAnything = UpdateMoveableVariable(AnchorField.PosY) || updatedDontDoAnything;
        if (updatedDontDoAnything) {
            gameObject.transform.position = new Vector3(GetMoveableVariable(AnchorField.PosX).CurrentValue,
                                                        GetMoveableVariable(AnchorField.PosY).CurrentValue,
                                                        m_myZ);
        }
        updatedDontDoAnything = false;
        updatedDontDoAnything = UpdateMoveableVariable(AnchorField.ScaleX) || updatedDontDoAnything;
        updatedDontDoAnything = UpdateMoveableVariable(AnchorField.ScaleY) || updatedDontDoAnything;
        if (updatedDontDoAnything) {
            gameObject.transform.localScale = new Vector3(GetMoveableVariable(AnchorField.ScaleX).CurrentValue,
                                                          GetMoveableVariable(AnchorField.ScaleY).CurrentValue,
                                                          1f); // scale always keeps 1 in the Z
        }
        if (m_myCanvasGroup != null) {
            updatedDontDoAnything = UpdateMoveableVariable(AnchorField.Alpha);
            if (updatedDontDoAnything) {
                m_myCanvasGroup.alpha = GetMoveableVariable(AnchorField.Alpha).CurrentValue;
            }
        }
        updatedDontDoAnything = UpdateMoveableVariable(AnchorField.Rotation);
        if (updatedDontDoAnything) {
            gameObject.transform.eulerAngles = new Vector3(0f, 0f, GetMoveableVariable(AnchorField.Rotation).CurrentValue);
        }
        if (SetInactiveWhenAlphaZero && !m_isCodeAnimating && m_myCanvasGroup != null && m_myCanvasGroup.alpha == 0f) {
            gameObject.SetActive(false);
        }
    }

    public void AnimateMoveable(CodeAnimationAnchor fromAnchor,
                                CodeAnimationAnchor toAnchor,
                                float animDuration,
                                bool onlyAnimateThingsThatChange,
                                params AnimationCurve[] animCurves) {
        // interrupts any prior coded animation
        if (m_isCodeAnimating) {
            SetCodeAnimating(false);
        }
        // With a null fromAnchor each field starts from CurrentValue, so an interrupted animation
        // continues from its last applied value, or from the resampled transform if marked dirty.
        if (m_currentValuesDirty) {
            UpdateCurrentValues();
        }
        // if we're not visible then make us visible and we'll need to apply movements straight away
        bool needAnimImmediately = false;
        // An object made visible here has its first animation step applied straight away below, so
        // it starts in the animation's opening pose.
        if (!gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
            needAnimImmediately = true;
        }

        if (m_waitingToBeInitialised) {
            Initialise();
        }

        if (toAnchor == null) {
            Log.Debug("AnimateMoveable failed - no destination");
            return;
        }

        // now set all the curves and start points
        for (int i = 0; i < (int)AnchorField.NUM_FIELDS; i++) {
            MoveableVariable theVariable = m_fieldVariables[i];

            // Curves match fields by position in AnchorField order: PosX, PosY, ScaleX, ScaleY,
            // Alpha, Rotation. A missing or null entry leaves that field unanimated.
            if (i >= animCurves.Length || animCurves[i] == null) {
                // set to null to mark that there is no animation for this one
                theVariable.LerpCurve = null;
            } else {
                if (fromAnchor == null) {
                    theVariable.LerpFromPosition = theVariable.CurrentValue;
                } else {
                   theVariable.LerpFromPosition = fromAnchor.GetAnchorVariable((AnchorField)i);
                }
                // LerpFromPosition must be set before this call, because the rotation adjustment
                // inside it reads that value.
                SetAnchorParam(toAnchor, (AnchorField)i, animCurves[i]);
                if (onlyAnimateThingsThatChange)
                    theVariable.ClearLerpCurveIfNoPositionChange();
            }
        }

        // A zero duration skips the timer and applies the end values at once.
        if (animDuration == 0f) {
            SnapToDestination();
        } else {
            SetCodeAnimating(true);
            m_animationTimeNormalised = 0f;
            m_animationPeriodInverse = 1f / animDuration;
            if (needAnimImmediately) {
                ApplyAnimTime();
            }
        }
    }

    public void SetAnchorParam(CodeAnimationAnchor toAnchor, AnchorField whichParam, AnimationCurve theAnimCurve) {
        // first set the animation curve on this individual field
        MoveableVariable theField = m_fieldVariables[(int)whichParam];
        theField.LerpCurve = theAnimCurve;

        // and set the To value
        theField.LerpToPosition = toAnchor.GetAnchorVariable(whichParam);

        // From 350 to 10, diff is -340, which wraps to 20, so the target becomes 370, a 20 degree
        // turn forward; from 10 to 350, diff 340 exceeds 180, so the target becomes -10, a 20
        // degree turn back.
        if (whichParam == AnchorField.Rotation) {
            // looking for the quickest rotation here, so the to may need adjusting
            float diff = theField.LerpToPosition - theField.LerpFromPosition;
            if (diff != 0f) {
                if (diff < 0f) {
                    diff = 360f - ((-diff)%360f);
                } else if (diff >= 360f) {
                    diff = diff % 360f;
                }

                if (diff > 180) {
                    theField.LerpToPosition = theField.LerpFromPosition - 360 + diff;
                } else {
                    theField.LerpToPosition = theField.LerpFromPosition + diff;
                }
            }
        }
    }

    /// <summary>
    /// Forcing time to 1 makes every field that has a curve take the curve's value at 1, which
    /// lands on the target when the curve ends at 1.
    /// </summary>
    public void SnapToDestination() {
        SetCodeAnimating(false);

        m_animationTimeNormalised = 1f;
        m_animationPeriodInverse = 1f;
        ApplyAnimTime();
    }
}
