namespace MelriLor.Toolkit.Modules
{
    /// <summary>
    /// The toolkit's feature modules. The subscription manager aliases this namespace but uses none
    /// of its types, so it holds nothing more than this entry.
    /// </summary>
    public static class ToolkitModules
    {
    }
}
