/*
 * Subclasses fill a recycled list child with one element index's content.
 */
using UnityEngine;

public abstract class ScrollRectContentPopulator : MonoBehaviour
{

	public abstract void PopulateChild(GameObject child, int index);
}
