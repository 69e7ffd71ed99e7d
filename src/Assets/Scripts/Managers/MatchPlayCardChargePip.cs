/*
 * One cooldown pip: it hides its inactive image when charged and shows it otherwise.
 */
using UnityEngine;

public class MatchPlayCardChargePip : MonoBehaviour
{
    public GameObject InactiveImage;

    public void ShowCharge(bool doShow)
    {
        InactiveImage.SetActive(!doShow);
    }
}
