/*
 * Plays match audio through one scene instance that Awake registers as a static. The static
 * helpers forward to that instance and do nothing while it is absent. One-shot and looping effects
 * look up their clip by MatchSound ordinal in AllSounds and play on a pool of AudioSources that
 * grows on demand. The crowd and highlight ambient loops fade through two VolumeAdjust ramps that
 * Update advances each frame. Drum and horn stings are queued during a frame and the strongest one
 * plays in the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchSoundManager : MonoBehaviour
{


    /// <summary>
    /// The ramp period is in seconds, because Update advances the ramps by Time.deltaTime.
    /// </summary>
    public const float STANDARD_FADE_DURATION = 0.5f;
    public const float AMBIENT_VOLUME = 0.8f;

    private enum SoundsThatHaventBeenAdded {
        FootstepsMetersGained,
        FootstepsMetersGainedSwipe,
    }

    /// <summary>
    /// Each value's integer is used directly as an index into AllSounds, so inserting a value
    /// shifts every later sound. The underscore entries still take up slots in that ordering, and
    /// PieSpinResult uses ZZ_END as a "no sound" marker.
    /// </summary>
    public enum MatchSound {
        // These must match, in order, the sounds created in the Unity inspector
        CrowdPositive,
        PlaysToMiddleHard,
        PlaysToMiddleGentle,
        PieChange,
        PlaybookSwipeOn,
        PlaybookSwipeOff,
        OffPlaySelected,
        DefPlaysSwipeOn,
        DefPlaySelected,
        GoButtonBecomesActive,
        GoButtonPressed,
        CrowdNegative,
        DefPlaysSwipeOnNoChant,
        LogoSweep,
        FirstDownCallout,
        PieSpinResultCritFail,
        PieSpinResultFail,
        PieSpinResultSuccess,
        PieSpinResultCritSuccess,
        ClashResolve1,
        ClashResolve2,
        ClashResolve3,
        _Spacer8,
        _Spacer9,
        __HighlightSounds,
        StartOfHighlight,
        Heartbeat,
        SlowedCrowd1,
        SlowedCrowd2,
        CrowdNegativeHighlight,
        CrowdNegativeBoo,
        CrowdPositiveSackEtc,
        CrowdPositiveThenNegative,
        Catch1,
        Catch2,
        CatchPlusSting,
        Kick,
        Tackle1,
        Tackle2,
        TackleNoGrunting,
        CrowdSlomoFail,
        Fireball,
        Fumble,
        Impact,
        SweepImpact,
        Lightning,
        PassComplete,
        PreRunning,
        RunningBuild,
        TouchdownNoVoice,
        TouchdownWithVoice,

        ZZ_END
    }
    /// <summary>
    /// The order matters: QueueDrumLine keeps whichever queued value is larger, so later entries
    /// win over earlier ones, and None can never displace anything.
    /// </summary>
    public enum DrumLine {
        None,
        NegativeDrums,
        NegativeHorns,
        PositiveDrums,
        PositiveHorns
    }

    public UnityEngine.AudioSource MusicAudioSource = null;
    public UnityEngine.AudioSource SfxAudioSource = null;
    public UnityEngine.AudioSource CrowdAmbientLoop = null;
    public UnityEngine.AudioSource HighlightBackgroundLoop = null;
    public UnityEngine.AudioSource PieSpinLoop = null;
    public MatchSoundRandomSet NegativeDrums;
    public MatchSoundRandomSet NegativeHorns;
    public MatchSoundRandomSet PositiveDrums;
    public MatchSoundRandomSet PositiveHorns;

    /// <summary>
    /// Holds the sting that will play on the next Update, which resets it to None after playing it.
    /// </summary>
    private DrumLine m_queuedDrumLine = DrumLine.None;

    [System.Serializable]
    public class SoundEnumEntry {
        public AudioClip TheClip = null;
    }
    [HideInInspector]
    public List<SoundEnumEntry> AllSounds = null;

	/// <summary>
	/// SfxAudioSource is the first entry, and GetAudioSource appends new sources; nothing in this
	/// class removes them.
	/// </summary>
	private List<AudioSource>	m_audioSourcePool = null;

    private static MatchSoundManager ms_instance = null;
    /// <summary>
    /// Null until Awake runs, so the static Play, Stop and SetSoundPitch calls made before then are
    /// silently dropped.
    /// </summary>
    public static MatchSoundManager Instance {
        get { return ms_instance; }
    }

    private void Awake()
    {
        ms_instance = this;
        m_audioSourcePool = new List<UnityEngine.AudioSource>();
        m_audioSourcePool.Add(SfxAudioSource);
        // The crowd loop ramps from 0 to 0.8 over 0.5 seconds. For example, the speed is 0.8 / 0.5
        // = 1.6 per second, so it is fully up after about 30 frames at 60 fps.
        MatchAmbientVolume.SnapValue(0f);
        MatchAmbientVolume.DoTransition(AMBIENT_VOLUME, STANDARD_FADE_DURATION);
        HighlightAmbientVolume.SnapValue(0f);
    }

    /// <summary>
    /// The loop volumes are written only while a ramp is running, so once a ramp ends its volume
    /// stays put until the next transition.
    /// </summary>
    private void Update() {
        if(MatchAmbientVolume.IsInTransition) {
            CrowdAmbientLoop.volume = MatchAmbientVolume.DoUpdate(Time.deltaTime);
        }
        if(HighlightAmbientVolume.IsInTransition) {
            HighlightBackgroundLoop.volume = HighlightAmbientVolume.DoUpdate(Time.deltaTime);
        }

        // Only one sting plays per frame, however many QueueDrumLine calls were made during that
        // frame.
        if(m_queuedDrumLine != DrumLine.None) {
            switch(m_queuedDrumLine) {
                case DrumLine.PositiveDrums:
                    PositiveDrums.PlayRandom();
                    break;
                case DrumLine.PositiveHorns:
                    PositiveHorns.PlayRandom();
                    break;
                case DrumLine.NegativeDrums:
                    NegativeDrums.PlayRandom();
                    break;
                case DrumLine.NegativeHorns:
                    NegativeHorns.PlayRandom();
                    break;
            }
            m_queuedDrumLine = DrumLine.None;
        }
    }

    /// <summary>
    /// Picks uniformly among the given sounds, so callers must pass at least one.
    /// </summary>
    public static void PlayRandomSound(bool doLoop, float volume, float pitch, bool suppressIfAutoPlay, params MatchSound[] randomPool) {
        int choice = UnityEngine.Random.Range(0, randomPool.Length);
        PlaySound(randomPool[choice], doLoop, volume, pitch, suppressIfAutoPlay);
    }
    public static void PlaySound(MatchSound whichSound, bool doLoop = false, float volume = 1f, float pitch = 1f, bool suppressIfAutoPlay = false) {
        if(ms_instance != null) {
            ms_instance.PlaySoundPrivate(whichSound, doLoop, volume, pitch, suppressIfAutoPlay);
        }
    }
    /// <summary>
    /// The autoplay suppression check runs before the clip check, and a sound whose clip is null is
    /// skipped without taking a pool source.
    /// </summary>
    private void PlaySoundPrivate(MatchSound whichSound, bool doLoop, float volume, float pitch, bool suppressIfAutoPlay = false) {
        SoundEnumEntry playThis = ms_instance.AllSounds[(int)whichSound];
        if(suppressIfAutoPlay && MatchFlowManager.Instance.AutoPlayRestOfMatch) {
            return;
        }
        if(playThis.TheClip != null) {
            // A negative pitch means a random variation; for example, -1 becomes a value between
            // 0.9 and 1.1.
            if(pitch < 0) {
                pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            }
            // A looping sound keeps its source busy until StopSound, so later sounds go to other
            // sources.
            AudioSource thisSource = GetAudioSource();
            thisSource.clip = playThis.TheClip;
            thisSource.loop = doLoop;
            thisSource.volume = volume;
            thisSource.pitch = pitch;
            thisSource.Play();
        }
    }

    public static void StopSound(MatchSound whichSound) {
        if(ms_instance != null) {
            ms_instance.StopSoundPrivate(whichSound);
        }
    }
    /// <summary>
    /// Matches by clip, so every pool source playing that clip stops, including several overlapping
    /// copies. The ambient, pie and sting sources are not in the pool and are unaffected.
    /// </summary>
    private void StopSoundPrivate(MatchSound whichSound) {
        SoundEnumEntry stopThis = ms_instance.AllSounds[(int)whichSound];
        for(int i=0; i < m_audioSourcePool.Count; i++) {
            if(m_audioSourcePool[i].isPlaying && m_audioSourcePool[i].clip == stopThis.TheClip) {
                MelriLor.Core.Log.Debug("Stopping audio " + i + " " + whichSound);
                m_audioSourcePool[i].Stop();
            }
        }
    }

    public static void SetSoundPitch(MatchSound whichSound, float pitchValue) {
        if(ms_instance != null) {
            ms_instance.SetSoundPitchPrivate(whichSound, pitchValue);
        }
    }
    /// <summary>
    /// Like StopSoundPrivate, this changes every pool source currently playing that clip. Sounds
    /// started later still use the pitch passed to PlaySound.
    /// </summary>
    private void SetSoundPitchPrivate(MatchSound whichSound, float pitchValue) {
        SoundEnumEntry adjustPitchSound = ms_instance.AllSounds[(int)whichSound];
        for(int i=0; i < m_audioSourcePool.Count; i++) {
            if(m_audioSourcePool[i].isPlaying && m_audioSourcePool[i].clip == adjustPitchSound.TheClip) {
                m_audioSourcePool[i].pitch = pitchValue;
            }
        }
    }

    /// <summary>
    /// Returns false at the first busy item it finds. Only the fades are checked, not the ambient
    /// loops, and the pie spin loop is never checked, so an active looping pool sound keeps the
    /// result false until it is stopped.
    /// </summary>
    public bool IsFinished(bool checkAudioSources = true, bool checkFades = true, bool checkDrumsAndHorns = true) {
        if(checkFades) {
            if(MatchAmbientVolume.IsInTransition) {
                return false;
            } else if(HighlightAmbientVolume.IsInTransition) {
                return false;
            }
        }
        if(checkAudioSources) {
            for(int i=0; i < m_audioSourcePool.Count; i++) {
                if(m_audioSourcePool[i].isPlaying) {
                    return false;
                }
            }
        }
        if(checkDrumsAndHorns) {
            if(NegativeDrums.IsPlaying() || NegativeHorns.IsPlaying()
                    || PositiveDrums.IsPlaying() || PositiveHorns.IsPlaying()) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A linear ramp. MoveSpeed is fixed when a transition starts and applied each frame until the
    /// target is reached or passed.
    /// </summary>
    private struct VolumeAdjust {
        public bool IsInTransition;
        public float CurrentValue;
        public float TargetValue;
        public float MoveSpeed;

        public void SnapValue(float newValue) {
            IsInTransition = false;
            CurrentValue = newValue;
            TargetValue = newValue;
        }
        /// <summary>
        /// Example: with a current value of 0, a target of 0.8 and a duration of 0.5, MoveSpeed is
        /// 1.6 per second. A target equal to the current value ends the transition immediately, and
        /// the duration must be non-zero for the division.
        /// </summary>
        public void DoTransition(float newTarget, float durationPeriod) {
            TargetValue = newTarget;
            if(CurrentValue == TargetValue) {
                IsInTransition = false;
                return;
            }
            IsInTransition = true;
            float changeAmount = TargetValue - CurrentValue;
            MoveSpeed = changeAmount / durationPeriod;
        }

        public float DoUpdate(float deltaT) {
            if(IsInTransition) {
                float change = MoveSpeed * deltaT;
                float changeNecessary = TargetValue - CurrentValue;
                // While the ramp is approaching its target, the step and the remaining gap share a
                // sign, so a ratio of 1 or more means this step would reach or overshoot the
                // target. For example, at 0.7 with a target of 0.8, a speed of 1.6 and a delta of
                // 0.1, the step is 0.16 against a gap of 0.1, a ratio of 1.6, so the value snaps
                // to 0.8.
                if(changeNecessary == 0 || (change / changeNecessary) >= 1f) {
                    IsInTransition = false;
                    CurrentValue = TargetValue;
                } else {
                    CurrentValue = CurrentValue + change;
                }
            }
            return CurrentValue;
        }
    }
    /// <summary>
    /// These are plain struct fields, so calling SnapValue or DoUpdate on them changes them in
    /// place rather than changing a copy.
    /// </summary>
    private VolumeAdjust MatchAmbientVolume;
    private VolumeAdjust HighlightAmbientVolume;


    /// <summary>
    /// Reuses the first idle source. When none is idle, it adds a new AudioSource to this
    /// GameObject, routed to the same mixer group as SfxAudioSource.
    /// </summary>
    private UnityEngine.AudioSource GetAudioSource() {
        for(int i=0; i < m_audioSourcePool.Count; i++) {
            if(!m_audioSourcePool[i].isPlaying) {
                return m_audioSourcePool[i];
            }
        }
        UnityEngine.AudioSource newSource = gameObject.AddComponent<UnityEngine.AudioSource>();
        newSource.playOnAwake = false;
        newSource.outputAudioMixerGroup = SfxAudioSource.outputAudioMixerGroup;
        m_audioSourcePool.Add(newSource);
        return newSource;
    }

    /// <summary>
    /// Expected sequence: StartPieSpin, then any number of SetPieSpinPitch calls, then
    /// PieSpinResult to stop the loop.
    /// </summary>
    public void StartPieSpin(float pitch) {
        PieSpinLoop.pitch = pitch;
        PieSpinLoop.Play();
    }
    public void SetPieSpinPitch(float pitch) {
        PieSpinLoop.pitch = pitch;
    }
    public void PieSpinResult(PlayResult theResult) {
        PieSpinLoop.Stop();
        // For results other than the four listed, the loop still stops but no result sound plays.
        MatchSound soundToPlay = MatchSound.ZZ_END;
        switch(theResult) {
            case PlayResult.CriticalSuccess:
                soundToPlay = MatchSound.PieSpinResultCritSuccess;
            break;
            case PlayResult.Success:
                soundToPlay = MatchSound.PieSpinResultSuccess;
            break;
            case PlayResult.Failure:
                soundToPlay = MatchSound.PieSpinResultFail;
            break;
            case PlayResult.CriticalFailure:
                soundToPlay = MatchSound.PieSpinResultCritFail;
            break;
        }
        if(soundToPlay != MatchSound.ZZ_END) {
            // The result sting plays at half volume through the shared pool.
            PlaySound(soundToPlay, false, 0.5f);
        }
    }

    /// <summary>
    /// Both ramps run over the same 0.5 seconds, one toward 0 and the other toward 0.8, so the
    /// loudness swaps smoothly.
    /// </summary>
    public void CrossFadeToHighlightAmbient(bool toHighlight) {
        MatchAmbientVolume.DoTransition(toHighlight ? 0f : AMBIENT_VOLUME, STANDARD_FADE_DURATION);
        HighlightAmbientVolume.DoTransition(toHighlight ? AMBIENT_VOLUME : 0f, STANDARD_FADE_DURATION);
    }
    public void FadeOutAudio() {
        MatchAmbientVolume.DoTransition(0f, STANDARD_FADE_DURATION);
        HighlightAmbientVolume.DoTransition(0f, STANDARD_FADE_DURATION);
    }

    /// <summary>
    /// Example: if PositiveDrums (3) is queued and then NegativeHorns (2), PositiveDrums stays; if
    /// PositiveHorns (4) follows, it replaces PositiveDrums.
    /// </summary>
    public void QueueDrumLine(DrumLine whichOne) {
        if(m_queuedDrumLine < whichOne) {
            m_queuedDrumLine = whichOne;
        }
    }
}
