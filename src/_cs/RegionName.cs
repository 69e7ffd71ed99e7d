/// <summary>
/// Holds a short code and name, set once by the constructor, then read-only.
/// </summary>
public class RegionName
{
	private string m_shortCode;
	public string ShortCode { get { return m_shortCode; } }

	private string m_name;
	public string Name { get { return m_name; } }

	public RegionName(string shortCode, string name)
	{
		m_shortCode = shortCode;
		m_name = name;
	}
}
