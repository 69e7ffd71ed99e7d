namespace Sharing
{
    /// <summary>
    /// A share that a screen sets up for the share popup: what is shared and from which scene.
    /// Static configs share a fixed sprite, dynamic ones a rendered texture.
    /// </summary>
    public interface IShareConfig
    {
        ShareType SharingType { get; }

        string SceneName { get; }
    }
}
