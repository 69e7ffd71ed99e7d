/*
 * Singleton that wraps screen recording behind a ReplayKitEnabled gate and relays recorder
 * outcomes to listeners through public Action fields. Each public recording method returns
 * immediately when ReplayKitEnabled is false. The private receivers invoke their matching Action
 * only when it has a subscriber. PreviewAvailable is set before PreviewAvailableEvent fires, and a
 * finished preview is cleared through DiscardRecording after PreviewFinishedEvent runs.
 */
using UnityEngine;
using System;

namespace MelriLor.Social
{
	public class ScreenRecorder:MelriLor.Core.Singleton<ScreenRecorder>
	{
		void Start()
		{
		}

		void OnDestroy()
		{
		}

		#region Events

		public Action PreviewAvailableEvent;
		public Action StartRecordingErrorEvent;
		public Action StopRecordingErrorEvent;
		public Action PreviewFinishedEvent;
		public Action UserCancelledEvent;

		#endregion

		public bool PreviewAvailable = false;

		public void StartRecording()
		{
			// check if we can record or not
			if (!ReplayKitEnabled())
			{
				// if recording is not available, we just break from the function
				MonoBehaviour.print("StartRecording fails - ReplayKitEnabled is false");
				return;
			}
		}

		public void StopRecording()
		{
			if (!ReplayKitEnabled())
			{
				return;
			}
		}

		public void DisplayRecording()
		{
			if (!ReplayKitEnabled())
			{
				return;
			}
		}

		/// <summary>
		/// Clearing PreviewAvailable happens only past the ReplayKitEnabled check, so when that
		/// check returns false the flag keeps its value.
		/// </summary>
		public void DiscardRecording()
		{
			if (!ReplayKitEnabled())
			{
				return;
			}

			// discard video previews no matter were recorded before that or not
			PreviewAvailable = false;
		}

		public void ToggleRecordingEnabled(bool enabled)
		{
			
		}

		public bool ReplayKitAvailable()
		{
			return false;
		}

		public bool ReplayKitEnabled()
		{
			if (!ReplayKitAvailable())
			{
				return false;
			}

			return true;
		}

		#region Receivers

		void OnStartRecordingError()
		{
			if (StartRecordingErrorEvent!=null){
				StartRecordingErrorEvent();
			}
		}

		void OnStopRecordingError()
		{
			if (StopRecordingErrorEvent!=null){
				StopRecordingErrorEvent();
			}
		}

		void OnPreviewAvailable()
		{
			PreviewAvailable = true;
			if (PreviewAvailableEvent!=null) {
				PreviewAvailableEvent ();
			}
		}

		void OnPreviewFinished()
		{
			if (PreviewFinishedEvent!=null) {
				PreviewFinishedEvent ();
			}

			DiscardRecording ();
		}

		void OnUserCancelled()
		{
			if (UserCancelledEvent != null) {
				UserCancelledEvent ();
			}
		}

		#endregion
	}
}
