/*
 * On start, fills one card per athlete in the database. Existing children are reused by position,
 * Prefab is instantiated under this transform for the rest, and each card gets its athlete index.
 */
using UnityEngine;

public class AthleteDatabasePopulator : MonoBehaviour
{
	public GameObject Prefab;

	private void Start()
	{
		var parent = transform;

		int childCount = parent.childCount;
		var athletes = AppManager.DatabaseManager.AthleteDatabase;
		int count = athletes.Count;

		for (int i = 0; i < count; ++i)
		{
			RandomAthleteCard child = null;

			if (i >= childCount)
			{
				var newCard = GameObject.Instantiate(Prefab);
				newCard.SetActive(true);
				newCard.transform.SetParent(parent, false);

				child = newCard.GetComponentInChildren<RandomAthleteCard>();
			}
			else
			{
				child = parent.GetChild(i).GetComponentInChildren<RandomAthleteCard>();
			}
			
			// A child without a RandomAthleteCard is skipped but still uses up its index.
			if (child != null)
			{
				child.PopulateIndex(i);
			}
		}
	}
}
