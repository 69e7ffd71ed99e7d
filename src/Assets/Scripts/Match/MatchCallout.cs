using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The callouts of the match: the big words that sweep over the field ("TOUCHDOWN", "FIRST DOWN", "PUNT"...).
/// A text callout shows a localised line in the colours of the team it is about; a prefab callout spawns the
/// animated prefab made for that event, which reports back when its animation has finished. The match flow
/// waits while any callout is animating.
/// </summary>
public class MatchCallout : MonoBehaviour
{
    /// <summary>Whose colours a text callout wears.</summary>
    public enum AutoColor
    {
        AlwaysUser,
        OffenseTeam,
        DefenseTeam
    }

    /// <summary>The events that have a callout prefab of their own; the value indexes CalloutPrefabs.</summary>
    public enum PrefabCallouts
    {
        FirstDown,
        Touchdown,
        FieldGoal,
        Interception,
        Fumbled
    }

    private static MatchCallout s_instance;

    public GameObject TextCalloutRoot;
    public Text CalloutText;
    public string TextCalloutAnimation = "MatchCallout_In";
    public TeamColorUIImage[] TeamColouredParts;

    public GameObject[] CalloutPrefabs;
    public Transform PrefabParent;
    public float MaxPrefabLifetime = 4f;

    private readonly List<GameObject> m_livePrefabs = new List<GameObject>();
    private readonly List<float> m_livePrefabEndTimes = new List<float>();
    private int m_numRegisteredPrefabs;
    private bool m_textShowing;

    private void Awake()
    {
        s_instance = this;
        if (TextCalloutRoot != null)
        {
            TextCalloutRoot.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        // the text goes away once its animation is over
        if (m_textShowing && !IsTextAnimating())
        {
            m_textShowing = false;
            if (TextCalloutRoot != null)
            {
                TextCalloutRoot.SetActive(false);
            }
        }

        // a prefab whose animation never reports its end is ended after its longest life
        for (int i = m_livePrefabs.Count - 1; i >= 0; i--)
        {
            if (m_livePrefabs[i] == null)
            {
                m_livePrefabs.RemoveAt(i);
                m_livePrefabEndTimes.RemoveAt(i);
            }
            else if (Time.time >= m_livePrefabEndTimes[i])
            {
                GameObject expired = m_livePrefabs[i];
                m_livePrefabs.RemoveAt(i);
                m_livePrefabEndTimes.RemoveAt(i);
                DestroyAfterAnimation ender = expired.GetComponent<DestroyAfterAnimation>();
                if (ender != null)
                {
                    ender.Destroy();
                }
                else
                {
                    Destroy(expired);
                }
            }
        }
    }

    #region Static interface

    /// <summary>True while a callout is on screen and animating.</summary>
    public static bool IsAnimating()
    {
        return s_instance != null && (s_instance.IsTextAnimating() || s_instance.m_numRegisteredPrefabs > 0);
    }

    /// <summary>Shows the localised text of the key.</summary>
    public static void PlayCallout(string localisationKey, bool suppressIfAutoPlay = false, AutoColor color = AutoColor.AlwaysUser)
    {
        PlayCalloutRaw(AppManager.DatabaseManager.LanguageDatabase.Translate(localisationKey), suppressIfAutoPlay, color);
    }

    /// <summary>Shows the text as it is.</summary>
    public static void PlayCalloutRaw(string text, bool suppressIfAutoPlay = false, AutoColor color = AutoColor.AlwaysUser)
    {
        if (s_instance == null || IsSuppressed(suppressIfAutoPlay))
        {
            return;
        }
        s_instance.ShowText(text, color);
    }

    /// <summary>Spawns the callout prefab of the event, in the colours of the team with the ball.</summary>
    public static void PlayPrefabCallout(PrefabCallouts whichOne, bool suppressIfAutoPlay = false)
    {
        if (s_instance == null || IsSuppressed(suppressIfAutoPlay))
        {
            return;
        }
        s_instance.SpawnPrefab(whichOne);
    }

    private static bool IsSuppressed(bool suppressIfAutoPlay)
    {
        return suppressIfAutoPlay && MatchFlowManager.Instance != null && MatchFlowManager.Instance.AutoPlayRestOfMatch;
    }

    #endregion

    /// <summary>Called by a callout prefab's DestroyAfterAnimation when its animation has finished.</summary>
    public void DestroyAfterAnimationFinished()
    {
        m_numRegisteredPrefabs = Mathf.Max(0, m_numRegisteredPrefabs - 1);
    }

    private bool IsTextAnimating()
    {
        if (!m_textShowing || TextCalloutRoot == null)
        {
            return false;
        }
        CodeAnimationClassic classic = TextCalloutRoot.GetComponent<CodeAnimationClassic>();
        return classic != null && classic.IsRegularAnimating;
    }

    private void ShowText(string text, AutoColor color)
    {
        if (CalloutText != null)
        {
            CalloutText.text = text;
        }

        SetTeamColours(TeamColouredParts, IsUserColoured(color));

        if (TextCalloutRoot != null)
        {
            TextCalloutRoot.SetActive(true);
            m_textShowing = true;
            CodeAnimationStandardCurves.ClassicAnimation(TextCalloutRoot, TextCalloutAnimation);
        }
    }

    private void SpawnPrefab(PrefabCallouts whichOne)
    {
        int index = (int)whichOne;
        if (CalloutPrefabs == null || index >= CalloutPrefabs.Length || CalloutPrefabs[index] == null)
        {
            return;
        }

        Transform parent = PrefabParent != null ? PrefabParent : transform;
        GameObject callout = Instantiate(CalloutPrefabs[index], parent, false);
        callout.SetActive(true);

        bool userHasBall = MatchFlowManager.Instance == null || MatchFlowManager.Instance.UserInPossession;
        SetTeamColours(callout.GetComponentsInChildren<TeamColorUIImage>(true), userHasBall);

        m_livePrefabs.Add(callout);
        m_livePrefabEndTimes.Add(Time.time + MaxPrefabLifetime);

        DestroyAfterAnimation ender = callout.GetComponent<DestroyAfterAnimation>();
        if (ender != null)
        {
            m_numRegisteredPrefabs++;
            ender.RegisterWithMatchCallout(this);
        }

        Animation animation = callout.GetComponentInChildren<Animation>();
        if (animation != null && !animation.isPlaying)
        {
            animation.Play();
        }
    }

    private static bool IsUserColoured(AutoColor color)
    {
        if (color == AutoColor.AlwaysUser || MatchFlowManager.Instance == null)
        {
            return true;
        }
        bool userHasBall = MatchFlowManager.Instance.UserInPossession;
        return color == AutoColor.OffenseTeam ? userHasBall : !userHasBall;
    }

    private static void SetTeamColours(TeamColorUIImage[] parts, bool userColoured)
    {
        if (parts == null)
        {
            return;
        }
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] != null)
            {
                parts[i].UseOpponentColor = !userColoured;
                parts[i].RefreshColor();
            }
        }
    }
}
