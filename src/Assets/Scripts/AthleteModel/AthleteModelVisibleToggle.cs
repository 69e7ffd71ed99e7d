/*
 * Tags an object with an integer Index for other code to read.
 */
using UnityEngine;

public class AthleteModelVisibleToggle : MonoBehaviour
{
    public int Index;
}
