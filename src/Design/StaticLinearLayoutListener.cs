using UnityEngine;

/// <summary>
/// Provides callbacks for any relevant layout that parents it that
/// should be called prior to a StaticLinearLayout performing layout
/// calculations, which is useful for situations when the layout
/// priot to calculation is dynamically managed.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public abstract class StaticLinearLayoutListener : MonoBehaviour {

    public abstract void PreLayout();

}
