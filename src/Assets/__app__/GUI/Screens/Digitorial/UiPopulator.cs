/*
 * Abstract base component whose subclasses fill UI from content of any type.
 */
using UnityEngine;

public abstract class UiPopulator : MonoBehaviour
{
	#region Public Methods

	public abstract void Populate<T>(T content);

	#endregion
}
