/*
 * Wraps rewarded video placements from the Advertising library, caching one Video per placement in
 * an array indexed by the enum's value. ShowVideo checks that a video is ready, mutes music and
 * SFX, and shows it. A coroutine then waits for the video to leave the Showing state and passes
 * the reward decision to the caller's callback. CompleteAdPlay clears the cache slot and the
 * callback, resets the active placement to -1 and restores the volume, so only one video plays at
 * a time.
 */
using MelriLor.Advertising;
using System.Collections;
using UnityEngine;

public class CFAdManager : MonoBehaviour
{
	public enum VideoPlacement
	{
		RewardDoubler = 0,
		RetryMatch,
		DailyGift
	}

	/// <summary>
	/// The order must match the enum values, since the enum's int value indexes this array.
	/// </summary>
	private static readonly string[] s_placements = { "multiplyRewards", "freeRetry", "dailyGift" };

	/// <summary>
	/// Seconds of real time after which a video counts as complete and earns the reward.
	/// </summary>
	private static readonly float s_videoCompleteLength = 20;
	public delegate void VideoFinished(bool rewardUser);

	Video[] m_cachedVideos;

	VideoFinished m_callback;
	int m_activePlacement = -1;
	float m_startVideoTime;

	void Start()
	{
		// Three slots, one per placement, sized from DailyGift as the last member.
		m_cachedVideos = new Video[(int)VideoPlacement.DailyGift + 1];
		m_activePlacement = -1;
	}

	public bool IsVideoReady(VideoPlacement placement)
	{
		var placementIndex = (int)placement;

		var cached = m_cachedVideos[placementIndex];
		if (cached == null || cached.State == Video.AdState.Invalid)
		{
			if (Advertising.IsVideoAvailable(s_placements[placementIndex]))
			{
				cached = Advertising.GetVideo(s_placements[placementIndex]);
				m_cachedVideos[placementIndex] = cached;
				return cached != null && cached.State == Video.AdState.Ready;
			}

			return false;
		}

		return cached.State == Video.AdState.Ready;
	}

	public void CacheVideos()
	{
		for (var index = 0; index <= (int)VideoPlacement.DailyGift; index++)
		{
			if (m_cachedVideos[index] == null)
			{
				Advertising.CacheVideo(s_placements[index]);
				if (Advertising.IsVideoAvailable(s_placements[index]))
					m_cachedVideos[index] = Advertising.GetVideo(s_placements[index]);
			}
		}
	}

	public void ShowVideo(VideoPlacement placement, VideoFinished callBack)
	{
		// If a video is already playing, or this placement isn't ready, the callback gets false at
		// once.
		if (m_activePlacement >= 0 || !IsVideoReady(placement))
		{
			callBack(false);
			return;
		}

		m_callback = callBack;

		m_activePlacement = (int)placement;
		m_startVideoTime = Time.realtimeSinceStartup;

		AppManager.AudioManager.MuteMusicAndSFXTemporarily();

		var adToShow = m_cachedVideos[m_activePlacement];
		adToShow.Show();

		StartCoroutine(ShowVideoCoroutine());
	}

	IEnumerator ShowVideoCoroutine()
	{
		var video = m_cachedVideos[m_activePlacement];

		// wait until the ad finishes playing
		yield return new WaitUntil(() => video.State != Video.AdState.Showing);

		// skipped if not complete time, but not if running out of time
		var timeout = (Time.realtimeSinceStartup - m_startVideoTime) >= s_videoCompleteLength;

		// The reward is given if the video is Idle with AwardUser set or the time limit was
		// reached, but not if the video became Invalid.
		if (video.State == Video.AdState.Idle || timeout)
		{
			CompleteAdPlay((timeout || video.AwardUser) && video.State != Video.AdState.Invalid, timeout);
			yield break;
		}

		// we should be able to get the award time immediately, but wait for a while to be sure
		var timeOutTime = Time.realtimeSinceStartup + 10;
		yield return new WaitUntil(() => video.AwardUser || video.State == Video.AdState.Idle || Time.realtimeSinceStartup > timeOutTime);

		CompleteAdPlay(video.AwardUser, false);
	}

	private void CompleteAdPlay(bool reward, bool timeout)
	{
		m_callback(reward);

		m_cachedVideos[m_activePlacement] = null;

		m_callback = null;
		m_activePlacement = -1;

		AppManager.AudioManager.UpdateVolume();
	}
}
