using System.IO;

namespace MelriLor.IO
{
    /// <summary>
    /// Helpers for the files that the game keeps on the device.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>Makes sure that the folder a file goes in exists.</summary>
        public static void EnsureFolderFor(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
