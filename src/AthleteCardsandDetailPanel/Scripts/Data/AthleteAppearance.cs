/*
 * Holds serialized appearance data for one athlete: visibility flags, shape parameters, color and
 * texture indices, decal settings and pose animation names. Most of it is exposed through
 * read-only accessors, and pose names come from a bounds-checked lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AthleteAppearance : DatabaseDefinition
{
  [SerializeField] FlagArray m_objectVisibilityFlags;
  [SerializeField] bool[] m_objectVisibilities;
  [SerializeField] Vector2[] m_shapeParams;
  [SerializeField] int[] m_colors;
  [SerializeField] int[] m_textures;
  [SerializeField] DecalConfig[] m_decals;
  [SerializeField] string[] m_poseAnims = new string[4];

  public bool[] ObjectVisibilities { get { return m_objectVisibilities; } }
  public Vector2[] ShapeParams { get { return m_shapeParams; } }
  public int[] Colors { get { return m_colors; } }
  public int[] Textures { get { return m_textures; } }
  public DecalConfig[] Decals { get { return m_decals; } }
  public string GetPoseAnim(AthleteModel.ModelPoseMap pose)
  {
    // Returns null when the array is missing, the pose is None, or the pose's integer value is
    // past the array's end. With the default four-entry array, any pose cast to 4 or more gives
    // null.
    if (m_poseAnims == null || pose == AthleteModel.ModelPoseMap.None || (int)pose >= m_poseAnims.Length)
    {
      return null;
    }
    return m_poseAnims[(int)pose];
  }

  public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
  {
  }

  /// <summary>
  /// Three serialized integers for one decal, readable but not settable from code.
  /// </summary>
  [Serializable]
  public struct DecalConfig
  {
    [SerializeField] int m_decal;

    [SerializeField] int m_texture;

    [SerializeField] int m_tile;

    public int Decal { get { return m_decal; } }
    public int Texture { get { return m_texture; } }
    public int Tile { get { return m_tile; } }
  }
}
