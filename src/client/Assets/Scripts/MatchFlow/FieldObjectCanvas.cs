/*
 * A canvas variant of the field. In Start it calibrates, tints the end zones with the user's and
 * the opponent's team colours, writes both names in upper case, and hides the ball and the
 * first-down markers. Lines are placed along local y at a tenth of the yard scale, while the ball
 * is placed in 3D with spin and a stretched shadow. The camera dolly follows both field position
 * and ball elevation.
 */
using UnityEngine;
using UnityEngine.UI;

using Dorvilia;
using MelriLor.Core.ExtensionMethods;

public class FieldObjectCanvas : FieldObject
{
	public GameObject ScrimmageDirection;

    public GameObject FirstDownFlag;

	public Image TeamEndZone;
	public Image OpponentEndZone;

	public Text TeamName;
	public Text OpponentName;

	public float FieldOffset = -500f;

	// Use this for initialization
	void Start ()
	{
		Calibrate ();
		AthleteFactory factory = AppManager.AthleteFactory;
		ColorMap colorMap = factory.ColorMap;

		int teamDesign = AppManager.User.TeamDesign;
		int teamColor = AppManager.User.TeamColor;

		TeamEndZone.SetColor (colorMap.GetTeamColor (teamDesign, teamColor, false));

		int opponentDesign = AppManager.CurrentMatchMeta.Opponent.TeamDesign;
		int opponentColor = AppManager.CurrentMatchMeta.Opponent.TeamColor;

		OpponentEndZone.SetColor (colorMap.GetTeamColor (opponentDesign, opponentColor, true));

		TeamName.SetText (AppManager.User.Name.ToUpper ());
		OpponentName.SetText (AppManager.CurrentMatchMeta.Opponent.Name.ToUpper ());

		HideBall ();
		HideFirstDownLine ();
	}

	void Update()
	{
		if (m_fieldParentPosition != m_fieldPosition) {
			m_fieldParentPosition = m_fieldPosition;
			// Unlike the base class, the offset uses positive z and the stored elevation.
			// Elevation changes alone do not move the dolly until the field position also changes.
			SetCameraDolly (new Vector3 (0, m_fieldElevation, m_fieldParentPosition));
		}
	}

	public override void SetScrimmageLineVisible(bool isVisible)
	{
		ScrimmageLine.SetActive (isVisible);
	}

	public override void SetPossessionDirection(int possessionDirection)
	{
		if (m_possessionDirection != possessionDirection) {
			m_possessionDirection = possessionDirection;
			ScrimmageDirection.transform.localRotation = Quaternion.Euler (0, 0, possessionDirection > 0 ? 0 : 180);
		}
	}
		
	public override void SetScrimmageLine(float fieldPosition)
	{
		// For example, at 0.5 units per yard, position 40 gives y = 40 × 0.5 × 0.1 = 2.
		ScrimmageLine.transform.localPosition = new Vector3 (0, fieldPosition * m_worldSpacePerYard * 0.1f, 0);
	}

	public override void SetBallPosition(float ballPosition, float elevation, float animProportion, float ballAngle)
	{
		// x drifts sideways in proportion to animation progress times the kick's shift at apogee,
		// y is elevation times 20 yards, and z is the ball position.
		Vector3 newPosition = new Vector3 (animProportion * m_worldSpacePerYard * PlaySelectionSubManager.Instance.KickHorizontalShiftAtApogee, elevation * m_worldSpacePerYard * 20f, ballPosition * m_worldSpacePerYard);

		TheBall.SetActive (true);
		TheBall.transform.localPosition = newPosition;

		TheBallShadow.SetActive (true);
		// The shadow keeps the ball's x and z but sits on the ground.
		newPosition.y = 0;
		TheBallShadow.transform.localPosition = newPosition;

        // Higher elevation shrinks the shadow: at elevation 1 the base scale is 0.5.
        float shadowScaleBase = 1 - elevation * 0.5f;
        // 5040 degrees is 14 full turns over the animation, and this value is a triangle wave per
        // turn. At angle 0 it is |−180/180| = 1, and at 180 degrees it is 0. So at progress 0.5
        // and elevation 0, the z scale is 1 × (1 + 0.5 × 2 × 1) = 2.
        float ballportScale = Mathf.Abs(((animProportion * 5040.0f % 360.0f) - 180.0f) / 180.0f);
        float shadowScale = shadowScaleBase * (1 + animProportion * 2.0f * ballportScale );
		TheBallShadow.transform.localScale =new Vector3(shadowScaleBase, 0.0f, shadowScale);

		// Stored for the camera dolly's y offset in Update.
		m_fieldElevation = elevation * 10f;

		TheBall.transform.localEulerAngles = new Vector3 (0, ballAngle, 0);
		// The spin matches the 14 turns used for the shadow stretch above.
		TheBallChild.transform.localEulerAngles = new Vector3 (animProportion * -5040.0f, 0, 0);
		TheBallShadow.transform.localEulerAngles = new Vector3 (0, ballAngle, 0);
	}

	public override void ShowBallKickEffect()
	{
		// Only one effect shows at a time, and it is placed at the ball's current local position.
		KickReceptionEffect.SetActive (false);
		KickEffect.SetActive(true);
		KickEffect.transform.localPosition = TheBall.transform.localPosition;
	}

	public override void ShowBallLandEffect()
	{
		KickReceptionEffect.SetActive(true);
		KickEffect.SetActive(false);
		KickReceptionEffect.transform.localPosition = TheBall.transform.localPosition;
	}

	public override void SetFirstDownLine(float firstDownPosition)
	{
		Vector3 flagPosition = new Vector3 (0, firstDownPosition * m_worldSpacePerYard * 0.1f, 0);
		FirstDownLine.transform.localPosition = flagPosition;

		FirstDownFlag.transform.localPosition = flagPosition;

		FirstDownLine.Show ();
		FirstDownFlag.Show ();
	}

	public override void HideFirstDownLine()
	{
		FirstDownLine.Hide ();
		FirstDownFlag.Hide ();
	}
}
