/*
 * Keeps a small ring of season views placed around the camera while the campaign map scrolls
 * vertically; season s is drawn by seasonsRoots[s mod length] at y = s * seasonSizeHeight. Every
 * half second Update reads the season at the camera centre, and on a change it releases the slot
 * two seasons behind, places and fills the next season in the scroll direction, and raises
 * SeasonChanged. RepopulateCurrentMapView fills around m_currentScrollSeason, which
 * InitializeMapCameraAtSeason sets, so call it after placing the camera. ScrollTo moves the camera
 * to a match, either at once or through a coroutine, and then sets scrolling according to the
 * user's NufStep.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapScrollSeasonsUpdater : MonoBehaviour {
	public MapScrollControl scrollControl;
	public Transform camTransform;
	public Camera cam;
	public UiCampaignSeasonPopulator[] seasonsRoots;

	public CanvasScaler[] camDependantScalers = new CanvasScaler[] {};

	public float seasonSizeHeight = 2048;
	public float seasonSizeWidth = 1024;

	public int nSeasons = 24;

	/// <summary>
	/// Unwrapped season index, used only to tell the scroll direction.
	/// </summary>
	int m_currentScrollSeason;
	/// <summary>
	/// -1 means there is no previous season yet.
	/// </summary>
	int m_prevScrollSeason = -1;
	float m_lastSeasonUpdateTime;

	float m_camWidth;
	float m_camHeight;

	bool m_onScrollAnimation;

	public delegate void SeasonChangedDelegate();

	public static event SeasonChangedDelegate SeasonChanged;

	public float CamWidthToSeasonWidthOffset { get; private set; }
	/// <summary>
	/// Ring slot index (season mod seasonsRoots.Length), not the season number.
	/// </summary>
	public int CurrentSeasonIndex { get; private set; }


	void Awake() {
        // Apply a bit of extra sensitivity to this scroll view so that its easier
        // to control
        float extraSensitivity = 0.75f;
        scrollControl.scrollSensitivity = extraSensitivity;

		// With the defaults this is 2048 * 23 + 1024 - 58 = 48070.
		scrollControl.maxScrollYValue = seasonSizeHeight * (nSeasons - 1) + seasonSizeHeight * 0.5f - 58; // Ugly, but ok! finds top edge of top season

		// An orthographic size is half the visible height, so the full world height is twice that,
		// and the width is height times aspect.
		m_camHeight = cam.orthographicSize * 2;
		m_camWidth = m_camHeight * cam.aspect;

		// Half the horizontal gap between a season and the view; for example, size 512 and aspect
		// 0.5625 give a width of 576, so (1024 - 576) * 0.5 = 224.
		CamWidthToSeasonWidthOffset = (seasonSizeWidth - m_camWidth) * 0.5f;

		// Scalers use the camera's world size as their reference resolution so canvas units match
		// world units.
		for (int i = 0; i < camDependantScalers.Length; ++i)
			camDependantScalers[i].referenceResolution = new Vector2(m_camWidth, m_camHeight);
	}

	void OnEnable() {
		// Only updates the index and notifies listeners; it places or fills no season views.
		CurrentSeasonIndex = GetIndexModSeasonsLength(GetSeasonShownAtCameraCenter());

		if (SeasonChanged != null)
			SeasonChanged();
	}

	void Update() {
		// Throttles season checks to at most one every 0.5 seconds of game time.
		if (Time.time - m_lastSeasonUpdateTime > 0.5f) {
			m_lastSeasonUpdateTime = Time.time;
			CheckForSeasonsUpdate();
		}
	}

	void CheckForSeasonsUpdate() {
		int currSeasonShown = GetSeasonShownAtCameraCenter();

		if (currSeasonShown != m_currentScrollSeason) {
			m_prevScrollSeason = m_currentScrollSeason;
			m_currentScrollSeason = currSeasonShown;
			int indexMod = GetIndexModSeasonsLength(currSeasonShown);
			CurrentSeasonIndex = indexMod;

			// Scrolling up releases the slot two seasons below and prepares the season above
			// asynchronously; scrolling down does the mirror, filling the season below in reverse.
			if (m_currentScrollSeason > m_prevScrollSeason) {
				seasonsRoots[GetIndexModSeasonsLength(indexMod - 2)].OnSeasonGetsFarFromScrollViewArea();
				SetObjectToSeason(seasonsRoots[GetIndexModSeasonsLength(indexMod + 1)], m_currentScrollSeason + 1, true);
			} else {
				seasonsRoots[GetIndexModSeasonsLength(indexMod + 2)].OnSeasonGetsFarFromScrollViewArea();
				SetObjectToSeason(seasonsRoots[GetIndexModSeasonsLength(indexMod - 1)], m_currentScrollSeason - 1, true, true);
			}

			if (SeasonChanged != null)
				SeasonChanged();
		}
	}

	int GetIndexModSeasonsLength(int idx) {
        // The C# % operator keeps the sign, so a value of zero or below gets one length added
        // first; with 4 roots, -1 maps to 3. This holds only down to -Length, and an empty array
        // throws DivideByZeroException.
        return idx > 0 ? idx % seasonsRoots.Length : (idx + seasonsRoots.Length) % seasonsRoots.Length;
	}

	void SetObjectToSeason(UiCampaignSeasonPopulator seasonPopulator, int season, bool asyncPopulation = false, bool reversedPopulation = false) {
		// Seasons outside 0..nSeasons-1 are skipped, so the first and last seasons get no outer
		// neighbour.
		if (season >= nSeasons)
			return;

		if (season < 0)
			return;

		RectTransform rect = seasonPopulator.seasonRect;
		float yPos = seasonSizeHeight * season;
		Vector2 pos = rect.anchoredPosition;
		// The anchored position is written only when it differs from the target y.
		if (pos.y != yPos) {
			pos.y = yPos;
			rect.anchoredPosition = pos;
		}
	
		seasonPopulator.Populate(season, asyncPopulation, reversedPopulation);
	}

	/// <summary>
	/// Fills the given season right away and its two neighbours asynchronously, filling the lower
	/// one in reverse.
	/// </summary>
	void PopulateObjectsFromSeason(int season) {
		int indexMod = GetIndexModSeasonsLength(season);
		SetObjectToSeason(seasonsRoots[indexMod], season);
		SetObjectToSeason(seasonsRoots[GetIndexModSeasonsLength(indexMod + 1)], season + 1, true);
		SetObjectToSeason(seasonsRoots[GetIndexModSeasonsLength(indexMod - 1)], season - 1, true, true);
	}

	/// <summary>
	/// Only one animation runs at a time, and manual scrolling stays off until it ends.
	/// </summary>
	IEnumerator ScrollToAnimation(float targetYValue) {
		if (m_onScrollAnimation)
			yield break;

		m_onScrollAnimation = true;
		scrollControl.scrollEnabled = false;

		Vector3 pos;
		float yCurr;

		while (Mathf.Abs(camTransform.position.y - targetYValue) > 2 && m_onScrollAnimation) {
			// Each frame moves the camera by 3 * deltaTime of the remaining distance; at 60 fps
			// that is 5%. The loop stops within 2 units of the target, then the camera snaps to it
			// exactly.
			yCurr = Mathf.LerpUnclamped(camTransform.position.y, targetYValue, 3 * Time.deltaTime);
			pos = camTransform.position;
			pos.y = yCurr;
			camTransform.position = pos;

			yield return new WaitForEndOfFrame();
		}

		if (m_onScrollAnimation) {
			pos = camTransform.position;
			pos.y = targetYValue;
			camTransform.position = pos;
		}

		// Waits 0.2 s after arriving before clearing the flag and re-enabling input.
		yield return new WaitForSeconds(0.2f);
		m_onScrollAnimation = false;
		RestoreScrolling();
	}

	/// <summary>
	/// These three getters treat the camera y as the bottom of the view, which is why the centre
	/// adds orthographicSize. For example, y = 3000 with size 512 gives floor(3512 / 2048) = 1.
	/// Each result is clamped to 0..nSeasons-1.
	/// </summary>
	public int GetSeasonShownAtCameraTop() {
		return Mathf.Clamp(Mathf.FloorToInt((camTransform.position.y + seasonSizeHeight * 0.5f) / seasonSizeHeight), 0, nSeasons - 1);
	}

	public int GetSeasonShownAtCameraBottom() {
		return Mathf.Clamp(Mathf.FloorToInt(camTransform.position.y / seasonSizeHeight), 0, nSeasons - 1);
	}

	public int GetSeasonShownAtCameraCenter() {
		return Mathf.Clamp(Mathf.FloorToInt((camTransform.position.y + cam.orthographicSize) / seasonSizeHeight), 0, nSeasons - 1);
	}

	public void InitializeMapCameraAtSeason(int season) {
		float yPos = scrollControl.minScrollYValue;
		// The minimum-scroll value read above is always replaced by the season's start position.
		yPos = GetScrollYForBottomAlignedToSeasonStart(season);

        var position = camTransform.position;
        camTransform.position = new Vector3(position.x, yPos, position.z);
		// Resetting the previous season to -1 makes later scroll-direction checks start over from
		// this season.
		m_prevScrollSeason = -1;
		m_currentScrollSeason = season;
	}

	public void RepopulateCurrentMapView() {
		PopulateObjectsFromSeason(m_currentScrollSeason);

	}

	public void ScrollTo(int season, int match, bool animate) {
        // Clamps to the last season when given a season past the end.
        if (season >= CampaignModeManager.TotalNumberOfSeasons) {
            season = CampaignModeManager.TotalNumberOfSeasons - 1;
        }

		int indexMod = GetIndexModSeasonsLength(season);

		// A match index past the normal matches selects the bowl match. This reads from the ring
		// slot for the season, so that slot must already be placed at this season.
		GameObject matchObject =
            match < seasonsRoots[indexMod].matchPopulators.Length ?
            (seasonsRoots[indexMod].matchPopulators[match]).gameObject :
            (seasonsRoots[indexMod].bowlMatchPopulator).gameObject;
		RectTransform matchRect = matchObject.GetComponent<RectTransform>();

		float yPos = GetScrollYForBottomAlignedToSeasonStart(season);
		float bottom = GetScrollYForTopAlignedToSeasonEnd(season);

		// Uses the world y of the match's pivot, clamped to the scroll range and then to the
		// season's window; for season 2 that window is 4096..5120.
		float matchRectCenterY = Mathf.Clamp(matchRect.TransformPoint(Vector3.zero).y, scrollControl.minScrollYValue, scrollControl.maxScrollYValue);
		matchRectCenterY = Mathf.Clamp(matchRectCenterY, yPos, bottom);

		if (!animate) {
            var position = camTransform.position;
            camTransform.position = new Vector3(position.x, matchRectCenterY, position.z);
			RestoreScrolling();
		} else {
			StartCoroutine(ScrollToAnimation(matchRectCenterY));
		}
	}

	public UiCampaignSeasonPopulator GetSeasonRootObj(int season) {
		return seasonsRoots[GetIndexModSeasonsLength(season)];
	}

	public float GetCurrentScrollY() {
		return camTransform.position.y;
	}

	/// <summary>
	/// Season 0 starts at the scroll minimum instead of y = 0.
	/// </summary>
	public float GetScrollYForBottomAlignedToSeasonStart(int season) {
		if (season == 0)
			return scrollControl.minScrollYValue;
		return season * seasonSizeHeight;
	}

	public float GetScrollYForTopAlignedToSeasonEnd(int season) {
		return season * seasonSizeHeight + seasonSizeHeight * 0.5f;
	}

	void RestoreScrolling() {
        // Scrolling stays disabled while NufStep is between 0 and 8, and is enabled for any other
        // value.
        scrollControl.scrollEnabled = !(AppManager.User.NufStep >= 0 && AppManager.User.NufStep <= 8);
	}
}
