/// <summary>
/// PropertyAttribute with no data, so a reader can only check whether it is present.
/// </summary>
public class RandomIdAttribute : UnityEngine.PropertyAttribute
{
	public RandomIdAttribute()
	{
	}
}
