/*
 * Fills a card for one position with its name and a count of the legends the user owns against all
 * definitions for that position, such as "3/12". It populates only once, in Start, so later
 * changes to the collection show only when Start runs on a new instance.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class UiLegendLongCardPopulator : MonoBehaviour
{
    public Text NumText;
    public Text PositionText;
    public AthletePosition Position;

    /// <summary>
    /// Indexed directly by the numeric value of Position, so the entry order must follow the enum
    /// values; there are ten entries.
    /// </summary>
    static readonly string[] AthletePositionNamesLUT =
    {
        "QUARTER\nBACKS",
        "RUNNING\nBACKS",
        "WIDE\nRECEIVERS",
        "TIGHT\nENDS",
        "CENTERS",
        "MIDDLE\nLINEBACKERS",
        "OUTSIDE\nLINEBACKERS",
        "CORNER-\nBACKS",
        "SAFETYS",
        "DEFENSIVE\nTACKLES"
    };

    void Start()
    {
        Populate();
    }
    void Populate()
    {
        PositionText.text = AthletePositionNamesLUT[(int)this.Position];

        List<AthleteInstance> Athletes = new List<AthleteInstance>();
        AppManager.User.AthleteCollection.GetAthletesByPosition(ref Athletes, this.Position);

        List<AthleteDefinition> AthleteDefs = new List<AthleteDefinition>();
        AppManager.DatabaseManager.AthleteDatabase.GetDefinitionsByPosition(ref AthleteDefs, this.Position);

        int NumLegends = 0;
        // Only owned athletes flagged IsLegend count toward the numerator.
        for (int i = 0; i < Athletes.Count; ++i)
        {
            if (Athletes[i].IsLegend)
                ++NumLegends;
        }

        NumText.text = string.Format("{0}/{1}", NumLegends, AthleteDefs.Count);
    }
}
