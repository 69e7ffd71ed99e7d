/*
 * Places a football field's markers and moves its camera according to positions given in yards.
 * Start runs Calibrate, which works out two scales from the calibration points: local units per
 * yard for the markers and world units per yard for the camera dolly. Until Calibrate has run,
 * both scales are zero. SetFieldPosition only stores a value, and Update later moves the dolly
 * when that value changes. The ball and effect methods are virtual hooks with little behaviour of
 * their own.
 */
using UnityEngine;
using Dorvilia;

public class FieldObject : MonoBehaviour {

	public GameObject ScrimmageLine;
	public GameObject FirstDownLine;

	public GameObject FieldCentreCalibrationPoint;
	public GameObject TouchdownCalibrationPoint;

	public GameObject TheBall;
	public GameObject TheBallChild;
	public GameObject TheBallShadow;

	public GameObject CameraDolly;

	protected Vector3 CameraDollyOrigin;

	public GameObject KickEffect;
	public GameObject KickReceptionEffect;

	public GameObject FieldElementsParent;

	public FieldYardageText YardageText;

	public GameObject GleamParentObject;
	bool m_gleamActive = false;

	protected int m_possessionDirection;
	protected float m_fieldPosition;
	protected float m_fieldElevation;
	protected float m_worldSpacePerYard;

	protected float m_cameraWorldSpacePerYard;

	protected bool m_isVisible;
	
	protected float m_fieldParentPosition;

	// Use this for initialization
	void Start () {
		Calibrate ();
	}

	protected void Calibrate()
	{
		// The touchdown point is half of a 100-yard field from the centre, so this distance
		// divided by 50 gives local units per yard; 25 units gives 0.5.
		float distanceFromFieldCentreToTouchdownLine = TouchdownCalibrationPoint.transform.localPosition.magnitude;

		// This is measured in world space, so the camera scale includes any scaling from the
		// parents.
		Vector3 vectorBetweenCalibraters = TouchdownCalibrationPoint.transform.position - FieldCentreCalibrationPoint.transform.position;
		m_cameraWorldSpacePerYard = vectorBetweenCalibraters.magnitude / (100.0f/2.0f);

		TouchdownCalibrationPoint.SetActive (false);
		m_worldSpacePerYard = distanceFromFieldCentreToTouchdownLine / (100.0f/2.0f);
		SetScrimmageLineVisible (false);

		CameraDollyOrigin = CameraDolly.transform.localPosition;

		YardageText.Hide ();
    }

	void Update()
	{
		// m_fieldParentPosition starts at 0, so a field position of 0 never moves the dolly. A
		// position of 10 at 0.2 world units per yard moves the dolly's z by -2.
		if (m_fieldParentPosition != m_fieldPosition) {
			m_fieldParentPosition = m_fieldPosition;
			SetCameraDolly (new Vector3 (0, 0, -m_fieldParentPosition));
		}
	}

	protected void SetCameraDolly(Vector3 theVector)
	{
		CameraDolly.transform.localPosition = CameraDollyOrigin + theVector * m_cameraWorldSpacePerYard;
	}

	public virtual void SetScrimmageLineVisible(bool isVisible)
	{
		ScrimmageLine.SetActive (isVisible);
	}

	public virtual void SetPossessionDirection(int possessionDirection)
	{
		if (m_possessionDirection != possessionDirection) {
			m_possessionDirection = possessionDirection;
			// Any direction of zero or less mirrors the line along z. m_possessionDirection starts
			// at 0, so a first call with 0 changes nothing.
			ScrimmageLine.transform.localScale = new Vector3 (1.0f, 1.0f, possessionDirection > 0 ? 1.0f : -1.0f);
		}
	}

    public virtual void SetFieldPosition(float fieldPosition) { 
        m_fieldPosition = fieldPosition;
    }

	public virtual void SetScrimmageLine(float fieldPosition)
	{
		if (ScrimmageLine.transform.localPosition.z == fieldPosition * m_worldSpacePerYard) {
			return; 
		}
		ScrimmageLine.transform.localPosition = new Vector3 (0, 0, fieldPosition * m_worldSpacePerYard);
	}

	public virtual void SetBallPosition(float fieldPosition, float elevation, float animProportion, float ballAngle)
	{
		TheBall.SetActive (true);
	}

	public virtual void HideBall()
	{
		TheBall.SetActive (false);
		TheBallShadow.SetActive (false);
	}

	public virtual void ShowBallKickEffect()
	{
	}

	public virtual void ShowBallLandEffect()
	{
	}

	public virtual void SetFirstDownLine(float firstDownPosition)
	{
		FirstDownLine.SetActive (true);
		FirstDownLine.transform.localPosition = new Vector3 (0, 0, firstDownPosition * m_worldSpacePerYard);
	}

	public virtual void HideFirstDownLine()
	{
		FirstDownLine.SetActive (false);
	}

	public void SetGleamActive(bool isActive)
	{
		// This keeps the animation from replaying when the state has not changed.
		if (m_gleamActive == isActive) {
			return;
		}

		m_gleamActive = isActive;

		CodeAnimationStandardCurves.ClassicAnimation (GleamParentObject, m_gleamActive ? "Gleam_In" : "Gleam_Out", false);
	}
}
