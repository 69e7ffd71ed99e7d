using UnityEngine;

public class ProductReferenceAttribute : PropertyAttribute
{
	public ProductReferenceAttribute() { }
}
