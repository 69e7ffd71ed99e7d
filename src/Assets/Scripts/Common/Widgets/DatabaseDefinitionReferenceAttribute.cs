/// <summary>
/// PropertyAttribute storing a database type and a resource path, both fixed when the attribute is
/// applied.
/// </summary>
public class DatabaseDefinitionReferenceAttribute : UnityEngine.PropertyAttribute
{
	public DatabaseDefinitionReferenceAttribute(System.Type type, string resourcePath)
	{
		DatabaseType = type;
		ResourcePath = resourcePath;
	}

	public System.Type DatabaseType { get; private set; }
	public string ResourcePath { get; private set; }
}
