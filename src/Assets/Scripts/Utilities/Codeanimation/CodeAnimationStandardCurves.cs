using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The code animation helper: knows every code animation anchor by name, plays classic animations on
/// CodeAnimationClassic components, moves CodeAnimationMoveable objects between anchors over a duration
/// with its standard curves, and counts what is animating so that the match flow can wait for it.
/// A scene object holds the curves; if no scene has one, the first call makes one.
/// </summary>
public class CodeAnimationStandardCurves : MonoBehaviour
{
    /// <summary>Anchor name meaning "the object's own home anchor" (its redirection if it has one).</summary>
    public const string HomeAnchorName = "*";

    private static readonly Dictionary<string, CodeAnimationAnchor> s_anchors = new Dictionary<string, CodeAnimationAnchor>();
    private static readonly HashSet<CodeAnimationClassic> s_registeredClassics = new HashSet<CodeAnimationClassic>();
    private static readonly HashSet<CodeAnimationMoveable> s_movingMoveables = new HashSet<CodeAnimationMoveable>();
    private static int s_numAnimatingThings;
    private static CodeAnimationStandardCurves s_instance;

    public AnimationCurve EaseInAndOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public AnimationCurve EaseIn = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
    public AnimationCurve EaseOut = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
    public AnimationCurve Linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private readonly List<CodeAnimationClassic> m_playingClassics = new List<CodeAnimationClassic>();

    #region Singleton

    public static CodeAnimationStandardCurves Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject holder = new GameObject("CodeAnimationStandardCurves");
                DontDestroyOnLoad(holder);
                s_instance = holder.AddComponent<CodeAnimationStandardCurves>();
            }
            return s_instance;
        }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    #endregion

    #region Anchors

    public static void RegisterAnchor(CodeAnimationAnchor anchor)
    {
        s_anchors[anchor.name] = anchor;
    }

    public static void DeregisterAnchor(CodeAnimationAnchor anchor)
    {
        CodeAnimationAnchor registered;
        if (s_anchors.TryGetValue(anchor.name, out registered) && registered == anchor)
        {
            s_anchors.Remove(anchor.name);
        }
    }

    /// <summary>
    /// The anchor that a name stands for, seen from an object: "*" is the object's own home, an empty name
    /// is none (the object's current values), any other name is the registered anchor of that name.
    /// Redirections are followed.
    /// </summary>
    public static CodeAnimationAnchor FindAnchor(GameObject forObject, string anchorName)
    {
        if (string.IsNullOrEmpty(anchorName))
        {
            return null;
        }

        CodeAnimationAnchor anchor = null;
        if (anchorName == HomeAnchorName)
        {
            anchor = forObject.GetComponent<CodeAnimationAnchor>();
        }
        else if (!s_anchors.TryGetValue(anchorName, out anchor) || anchor == null)
        {
            MelriLor.Core.Log.Debug("CodeAnimationStandardCurves: no anchor named " + anchorName);
            return null;
        }

        return anchor != null ? anchor.GetRedirectionAnchorIfAny() : null;
    }

    #endregion

    #region Counting what animates

    /// <summary>How many things are animating: registered classic animations, moving moveables, and others.</summary>
    public static int NumActiveAnimations
    {
        get
        {
            s_registeredClassics.RemoveWhere(c => c == null);
            s_movingMoveables.RemoveWhere(m => m == null);
            return s_registeredClassics.Count + s_movingMoveables.Count + s_numAnimatingThings;
        }
    }

    public static bool AnyAnimationsActive()
    {
        return NumActiveAnimations > 0;
    }

    public static void AddOrSubtractClassicAnimation(CodeAnimationClassic classic, bool isAnimating)
    {
        if (isAnimating)
        {
            s_registeredClassics.Add(classic);
        }
        else
        {
            s_registeredClassics.Remove(classic);
        }
    }

    public static void AddOrSubtractMoveableAnimation(CodeAnimationMoveable moveable, bool isAnimating)
    {
        if (isAnimating)
        {
            s_movingMoveables.Add(moveable);
        }
        else
        {
            s_movingMoveables.Remove(moveable);
        }
    }

    /// <summary>Counts another kind of animating thing in or out (a callout effect, for instance).</summary>
    public static void AddOrSubtractAnimatingThing(int delta)
    {
        s_numAnimatingThings = Mathf.Max(0, s_numAnimatingThings + delta);
    }

    public static bool IsObjectAnimating(GameObject theObject)
    {
        CodeAnimationMoveable moveable = theObject.GetComponent<CodeAnimationMoveable>();
        if (moveable != null && moveable.IsCodeAnimating)
        {
            return true;
        }
        CodeAnimationClassic classic = theObject.GetComponent<CodeAnimationClassic>();
        return classic != null && classic.IsRegularAnimating;
    }

    #endregion

    #region Classic animations

    /// <summary>Plays a named animation of the object's Animation through its CodeAnimationClassic.</summary>
    public static void ClassicAnimation(GameObject theObject, string animationName, bool registerWithManagerCount = true)
    {
        CodeAnimationClassic classic = theObject.GetComponent<CodeAnimationClassic>();
        if (classic == null)
        {
            classic = theObject.AddComponent<CodeAnimationClassic>();
        }

        if (!theObject.activeSelf)
        {
            theObject.SetActive(true);
        }

        classic.PlayRegularAnimation(animationName, registerWithManagerCount);
        if (classic.IsRegularAnimating)
        {
            Instance.WatchClassicAnimation(classic);
        }
    }

    public static void StopClassicAnimation(GameObject theObject)
    {
        CodeAnimationClassic classic = theObject.GetComponent<CodeAnimationClassic>();
        if (classic != null)
        {
            classic.StopAnimation();
        }
    }

    private void WatchClassicAnimation(CodeAnimationClassic classic)
    {
        if (!m_playingClassics.Contains(classic))
        {
            m_playingClassics.Add(classic);
        }
    }

    private void Update()
    {
        // A clip's end event calls AnimationEndsTrigger; when the clip has stopped without it, end it here.
        for (int i = m_playingClassics.Count - 1; i >= 0; i--)
        {
            CodeAnimationClassic classic = m_playingClassics[i];
            if (classic == null)
            {
                m_playingClassics.RemoveAt(i);
                continue;
            }

            if (!classic.IsRegularAnimating)
            {
                m_playingClassics.RemoveAt(i);
            }
            else if (classic.MyAnimation == null || !classic.MyAnimation.isPlaying)
            {
                classic.AnimationEndsTrigger();
                m_playingClassics.RemoveAt(i);
            }
        }
    }

    #endregion

    #region Moveables

    /// <summary>Moves (position, scale, alpha, rotation) from one anchor to another, easing in and out.</summary>
    public static void AnimateMoveableBasic(GameObject theObject, string fromAnchorName, string toAnchorName, float duration)
    {
        AnimationCurve curve = Instance.EaseInAndOut;
        AnimateMoveable(theObject, fromAnchorName, toAnchorName, duration, curve, curve, curve, curve, curve, curve);
    }

    /// <summary>
    /// Moves along a curve: one axis eases in while the other eases out. With horizontalFirst the object
    /// covers its horizontal distance first, else its vertical distance.
    /// </summary>
    public static void AnimateMoveableCurvedMotion(GameObject theObject, string fromAnchorName, string toAnchorName, float duration, bool horizontalFirst)
    {
        CodeAnimationStandardCurves curves = Instance;
        AnimationCurve xCurve = horizontalFirst ? curves.EaseOut : curves.EaseIn;
        AnimationCurve yCurve = horizontalFirst ? curves.EaseIn : curves.EaseOut;
        AnimationCurve rest = curves.EaseInAndOut;
        AnimateMoveable(theObject, fromAnchorName, toAnchorName, duration, xCurve, yCurve, rest, rest, rest, rest);
    }

    /// <summary>Puts the object at once where the anchor is.</summary>
    public static void SnapToAnchor(GameObject theObject, string anchorName)
    {
        AnimationCurve curve = Instance.Linear;
        AnimateMoveable(theObject, string.Empty, anchorName, 0f, curve, curve, curve, curve, curve, curve);
    }

    private static void AnimateMoveable(GameObject theObject, string fromAnchorName, string toAnchorName, float duration, params AnimationCurve[] curves)
    {
        CodeAnimationMoveable moveable = theObject.GetComponent<CodeAnimationMoveable>();
        if (moveable == null)
        {
            moveable = theObject.AddComponent<CodeAnimationMoveable>();
        }

        CodeAnimationAnchor fromAnchor = FindAnchor(theObject, fromAnchorName);
        CodeAnimationAnchor toAnchor = FindAnchor(theObject, toAnchorName);
        moveable.AnimateMoveable(fromAnchor, toAnchor, duration, true, curves);
    }

    #endregion
}
