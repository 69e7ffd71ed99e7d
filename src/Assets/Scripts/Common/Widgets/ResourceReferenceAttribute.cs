public class ResourceReferenceAttribute : UnityEngine.PropertyAttribute
{
	public ResourceReferenceAttribute(System.Type type, string path = "")
	{
		ResourceType = type;
		Path = path;
	}

	public System.Type ResourceType { get; private set; }
	public string Path { get; private set; }
}
