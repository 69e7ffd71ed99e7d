/*
 * On Start, writes each configured name and value into every material of the Renderer that has a
 * property of that name, choosing the setter by Type. It then assigns the edited materials back
 * and sets Initialised. Textures are given as Resources paths and are loaded at that point.
 * ShareMaterial polls Initialised to know when the source renderer's materials are ready to copy.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class SetMaterialProperties : MonoBehaviour {

    public MaterialProperty[] MaterialProperties;

    private bool m_initialised;

    public bool Initialised {
        get { return m_initialised; }
    }

    [Serializable]
    public class MaterialProperty {

        public string Name;
        public MaterialPropertyType Type;

        [ResourceReference( typeof(Texture) )]
        public string Texture;
        
        public Color Color;
        public Vector4 Vector;
        public float Value;
    }

    public enum MaterialPropertyType {
        Texture,
        Color,
        Vector,
        Value
    }

    void Start() {

	    Renderer rend = GetComponent<Renderer>();

		// Renderer.materials returns per-renderer instances, so these edits don't change the
		// shared material assets.
		Material[] mats = rend.materials;
		for (int i = 0; i < mats.Length; i++) {

			for (int j = 0; j < MaterialProperties.Length; j++)
			{

				MaterialProperty prop = MaterialProperties[j];
				
				// Entries whose property a material lacks are skipped for that material only.
				if (mats[i].HasProperty(prop.Name) == true)
				{
					switch (prop.Type) {

						case MaterialPropertyType.Texture:
							Texture texture = Resources.Load<Texture>(prop.Texture);
							mats[i].SetTexture(prop.Name, texture);
							break;
						case MaterialPropertyType.Color:
							mats[i].SetColor(prop.Name, prop.Color);
							break;
						case MaterialPropertyType.Vector:
							mats[i].SetVector(prop.Name, prop.Vector);
							break;
						case MaterialPropertyType.Value:
							mats[i].SetFloat(prop.Name, prop.Value);
							break;
					}
				}
			}
		}
		
		rend.sharedMaterials = mats;

	    m_initialised = true;
    }
}
