/// <summary>
/// A screen or popup that handles the Android back button itself; UiAndroidBackButtonManager asks it first.
/// </summary>
public interface IAndroidBackButtonListener
{
    void OnBackButtonPressed();
}
