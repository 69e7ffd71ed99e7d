/// <summary>
/// PropertyAttribute holding one label string, set when it is applied to a field.
/// </summary>
public class LabelAttribute : UnityEngine.PropertyAttribute
{
	public LabelAttribute(string label)
	{
		Label = label;
	}

	public string Label { get; private set; }
}
