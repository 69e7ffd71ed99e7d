/*
 * Describes a generic alert whose popup prefab lives in an asset bundle. After Unity deserializes
 * the asset, OnAfterDeserialize copies the serialized active flag into the runtime Active property
 * and resets EventId to 0. Initialise must then receive the bundle before PopupPrefab can return
 * anything.
 */
using UnityEngine;

/// <summary>
/// Data of a remotely loadable generic alert.
/// </summary>
[CreateAssetMenu(fileName = "RemoteGenericAlert", menuName = "College Football/Resources/Remote Generic Alert")]
public class RemoteGenericAlert : GenericAlert, ISerializationCallbackReceiver
{
    [SerializeField] private string      m_version;
    [SerializeField] private int         m_desiredViewCount;
    [SerializeField] private bool        m_active;
    [SerializeField][ResourceReference(typeof(GameObject), "Assets/Data/Payload Data/AlertPopups/")] private string m_prefabAssetName;

    private AssetBundle m_bundle;

    public override GenericAlertType  AlertType       { get { return GenericAlertType.Remote; } }
    public string                     Version         { get { return m_version; } }
    public int                        DesiredViewCount{ get { return m_desiredViewCount; } }
    /// <summary>
    /// This is a runtime copy that callers can set; the serialized m_active only supplies its
    /// starting value.
    /// </summary>
    public bool                       Active          { get;set; }
    public int                        EventId         { get; set; }
    /// <summary>
    /// Each read calls LoadAsset again, using the file name taken from the stored path, and returns
    /// null until Initialise has been given a bundle.
    /// </summary>
    public GameObject                 PopupPrefab     { get { return m_bundle != null ? m_bundle.LoadAsset<GameObject>(CFUtilities.GetAssetNameFromPath(m_prefabAssetName)) : null; } }
    public bool                       Initialised     { get { return m_bundle != null; } }

    public void Initialise(AssetBundle bundle)
    {
        m_bundle = bundle;
    }

    public void OnAfterDeserialize()    // post load from bundle
    {
        Active  = m_active;
        EventId = 0;
    }
    
    public void OnBeforeSerialize()     // pre assembling bundle
    {
    }
}
