/*
 * Turns a pipe-separated formation string into athlete positions and arrow paths, places the
 * athlete objects, sets up the arrow objects and shows or hides them all. SetFormation is the
 * entry point: it requests a hide, parses the string, calls GenArrows and then ShowFormation. With
 * UseAnimationsInMatch on, the show and hide calls only record the requested state, and Update
 * applies it later by playing the "Pips_In" or "Pips_Out" animation. With it off, they act at
 * once. OnEnable reapplies the serialized formation string, and the class also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

[ExecuteInEditMode]
public class MatchFormationPopulator : MonoBehaviour
{
	public MatchFormationAthlete[] Athletes;
	public FormationArrow[] Arrows;
	/// <summary>
	/// Multiplies raw formation coordinates per axis, and the negative y flips the vertical axis,
	/// so the point (10, 5) becomes (5, -4).
	/// </summary>
	public Vector2 Scale = new Vector2(0.5f, -0.8f);
	public float ArrowWidth = 5.0f;
	public float UVScale = 0.5f;
	public float ArrowHeadSize = 6.0f;
	/// <summary>
	/// Its length is the athlete count from the last parse, and ShowFormationPrivate shows only
	/// that many Athletes.
	/// </summary>
	AthletePosition[] m_athletePositions;
	/// <summary>
	/// Parallel to m_arrowHeads: index i of each list describes the same arrow, and the points are
	/// already scaled.
	/// </summary>
	List<List<Vector2>> m_arrows;
	List<bool> m_arrowHeads;
	[SerializeField]
	private string m_currentFormation;

	public bool UseAnimationsInMatch;

	/// <summary>
	/// Requested visibility, which Update compares against the applied visibility in
	/// m_currentlyVisible.
	/// </summary>
	bool m_shouldBeVisible;
	bool m_shouldShowArrows;
	bool m_currentlyVisible = true;
	bool m_formationRefresh;

	/// <summary>
	/// A positive value shows offense pips, a negative value shows defense pips, and zero shows
	/// neither.
	/// </summary>
	int m_offenseDefenseMode;

	public void OnEnable()
	{
		m_arrows = new List<List<Vector2>>();
		m_arrowHeads = new List<bool>();
		if(string.IsNullOrEmpty(m_currentFormation))
		{
			HideFormation();
		}
		else
		{
			SetFormation(m_currentFormation);
		}
	}

	void Update()
	{
		if(UseAnimationsInMatch)
		{
			// Acts only when the requested and applied states differ, so the animation is not
			// restarted every frame.
			if(m_currentlyVisible != m_shouldBeVisible)
			{
				if(m_shouldBeVisible)
				{
					ShowFormationPrivate(m_shouldShowArrows);
				}
				else
				{
					HideFormationPrivate();
				}
			}
			else if(m_formationRefresh)
			{
				// Replays the show so new positions and arrows appear while the formation stays
				// visible, and the flag clears even when hidden.
				if(m_shouldBeVisible)
				{
					ShowFormationPrivate(m_shouldShowArrows);
				}
				m_formationRefresh = false;
			}
		}
	}

	public void HideFormation()
	{
		m_shouldBeVisible = false;
		if(!UseAnimationsInMatch)
		{
			HideFormationPrivate();
		}
	}

	void HideFormationPrivate()
	{
		m_currentlyVisible = false;
		if(UseAnimationsInMatch)
		{
			CodeAnimationStandardCurves.ClassicAnimation(gameObject, "Pips_Out", false);
		}
		else
		{
			for(int i = 0; i < Athletes.Length; i++)
			{
				Athletes[i].Hide();
			}
			for(int i = 0; i < Arrows.Length; i++)
			{
				Arrows[i].Hide();
			}
		}
	}

	public void ShowFormation(bool showArrows = true)
	{
		m_shouldBeVisible = true;
		m_shouldShowArrows = showArrows;
		if(!UseAnimationsInMatch)
		{
			ShowFormationPrivate(m_shouldShowArrows);
		}
	}

	void ShowFormationPrivate(bool showArrows = true)
	{
		m_currentlyVisible = true;
		if(m_currentFormation == null)
		{
			return;
		}

		for(int i = 0; i < Athletes.Length; i++)
		{
			// Athletes beyond the parsed count are hidden, so 11 Athletes with a 7-athlete
			// formation show indices 0 to 6.
			if(m_athletePositions != null && i < m_athletePositions.Length)
			{
				Athletes[i].Show();
			}
			else
			{
				Athletes[i].Hide();
			}
		}
		for(int i = 0; i < Arrows.Length; i++)
		{
			if(m_arrows != null && i < m_arrows.Count)
			{
				if(showArrows)
				{
					Arrows[i].Show();
				}
				else
				{
					Arrows[i].Hide();
				}
			}
			else
			{
				Arrows[i].Hide();
			}
		}
		if(UseAnimationsInMatch)
		{
			CodeAnimationStandardCurves.ClassicAnimation(gameObject, "Pips_In", false);
		}
		m_formationRefresh = false;
	}

	public void SetFormation(string formation, bool showArrows = true)
	{
		// Hiding first means every early return below leaves the formation requested as hidden.
		HideFormation();
		m_currentFormation = formation;
		if(string.IsNullOrEmpty(formation))
		{
			return;
		}
		// Expected layout: type|athleteCount|then pos|x,y per athlete|arrowCount|then per arrow
		// pointCount|x,y per point|head flag, e.g. "0|1|3|10,5|1|2|0,0|4,4|T".
		string[] data = formation.Split('|');
		if(data.Length == 0)
		{
			Log.Debug("No Formation Data");
			return;
		}
	    int formationType = 0;
		if(!int.TryParse(data[0], out formationType))
		{
			Log.Debug("Formation type not valid");
			return;
		}
		if(data.Length == 1)
		{
			Log.Debug("No Athlete Data for Formation");
			return;
		}
		int athleteCount = 0;
		if(!int.TryParse(data[1], out athleteCount))
		{
			Log.Debug("Athlete count not valid number in Formation");
			return;
		}
		// Allocated before the entries are read, so a failure partway through leaves the remaining
		// slots at their default value.
		m_athletePositions = new AthletePosition[athleteCount];
		int dataIndex = 1;
		for(int i = 0; i < athleteCount; i++)
		{
			dataIndex++;
			if(dataIndex >= data.Length)
			{
				Log.Debug("Not enough data for specified athlete for Formation");
				return;
			}
			int pos = 0;
			if(!int.TryParse(data[dataIndex], out pos))
			{
				Log.Debug("Athlete Position not valid number in Formation");
				return;
			}
			m_athletePositions[i] = (AthletePosition)pos;
			dataIndex++;
			if(dataIndex >= data.Length)
			{
				Log.Debug("Not enough data for specified athlete for Formation");
				return;
			}
			Vector3 loc = Vector3.zero;
			string[] locData = data[dataIndex].Split(',');
			if(locData.Length != 2)
			{
				Log.Debug("Athlete Location not valid vector in Formation");
				return;
			}
			// A coordinate that fails to parse stays 0 instead of stopping the parse.
			float.TryParse(locData[0], out loc.x);
			float.TryParse(locData[1], out loc.y);
			// Athletes beyond Athletes.Length are still parsed but are not placed.
			if(i < Athletes.Length)
			{
				loc.x *= Scale.x;
				loc.y *= Scale.y;
				Athletes[i].Hide();
				Athletes[i].UpdateLocalPosition(loc);
				Athletes[i].Show();
			}
		}
		dataIndex ++;
		if(dataIndex >= data.Length)
		{
			Log.Debug("No Arrow Data for Formation");
			return;
		}
		int arrowCount = 0;
		if(!int.TryParse(data[dataIndex], out arrowCount))
		{
			Log.Debug("Arrow count not valid number in Formation");
			return;
		}
		if(m_arrows == null || m_arrowHeads == null)
		{
			m_arrows = new List<List<Vector2>>();
			m_arrowHeads = new List<bool>();
		}
		// Once cleared, a later failure leaves only the arrows read so far, and GenArrows is not
		// reached.
		m_arrows.Clear();
		m_arrowHeads.Clear();
		for(int i = 0; i < arrowCount; i++)
		{
			List<Vector2> currentArrow = new List<Vector2>();
			dataIndex++;
			if(dataIndex >= data.Length)
			{
				Log.Debug("Not enough data for specified arrows for Formation");
				return;
			}
			int pointCount = 0;
			if(!int.TryParse(data[dataIndex], out pointCount))
			{
				Log.Debug("Point count not valid number in Formation");
				return;
			}
			for(int j = 0; j < pointCount; j++)
			{
				dataIndex++;
				if(dataIndex >= data.Length)
				{
					Log.Debug("Not enough data for specified arrow points for Formation");
					return;
				}
				string[] pointData = data[dataIndex].Split(',');
				if(pointData.Length != 2)
				{
					Log.Debug("Arrow point data not valid in Formation");
					return;
				}
				Vector2 thePoint = new Vector2();
				float.TryParse(pointData[0], out thePoint.x);
				float.TryParse(pointData[1], out thePoint.y);
				thePoint.x *= Scale.x;
				thePoint.y *= Scale.y;
				currentArrow.Add(thePoint);
			}
			m_arrows.Add(currentArrow);
			dataIndex++;
			if(dataIndex >= data.Length)
			{
				Log.Debug("Not enough data for arrow head for Formation on clipboard");
				return;
			}
			// Only an exact "T" sets the flag, which GenArrows passes to FlatHead.
			if(data[dataIndex] == "T")
			{
				m_arrowHeads.Add(true);
			}
			else
			{
				m_arrowHeads.Add(false);
			}
		}
		dataIndex++;
		GenArrows();
		// With animations on, HideFormation above left m_currentlyVisible true, so ShowFormation
		// makes the requested and applied states equal again, and only this flag makes Update
		// replay the show.
		if(m_currentlyVisible)
		{
			m_formationRefresh = true;
		}
		ShowFormation(showArrows);
	}

	public void SetOffenseDefenseMode(int whichMode)
	{
		// Repeating the current mode does nothing, and because the field starts at 0, an initial
		// call with 0 leaves every pip untouched.
		if(m_offenseDefenseMode == whichMode)
		{
			return;
		}
		m_offenseDefenseMode = whichMode;
		for(int i = 0; i < Athletes.Length; i ++)
		{
			MatchFormationAthlete athlete = Athletes[i];
			if(athlete != null)
			{
				athlete.OffensePip.SetActive(m_offenseDefenseMode > 0);
				athlete.DefensePip.SetActive(m_offenseDefenseMode < 0);
			}
		}
	}

	void GenArrows()
	{
		if(Arrows == null)
		{
			return;
		}
		// Bounded by both counts, so parsed arrows beyond Arrows.Length are dropped.
		for(int i = 0; i < m_arrows.Count && i < Arrows.Length; i ++)
		{
			Arrows[i].Width = ArrowWidth;
			Arrows[i].UVScale = UVScale;
			Arrows[i].ArrowHeadLength = ArrowHeadSize;
			Arrows[i].FlatHead = m_arrowHeads[i];
			Arrows[i].Path = m_arrows[i];
			// ShowFormation, called after this, may hide these again when showArrows is false.
			Arrows[i].Show();
		}
	}
}
