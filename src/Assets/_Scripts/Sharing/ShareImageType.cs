namespace Sharing
{
    /// <summary>
    /// The picture that goes with a share: none (text only), the config's sprite, or a texture
    /// rendered from the share scene.
    /// </summary>
    public enum ShareImageType
    {
        None,
        Sprite,
        RenderTexture,
    }
}
