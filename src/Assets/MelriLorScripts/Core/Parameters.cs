using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// The parameters of this build and of the device it runs on.
    /// </summary>
    public static class Parameters
    {
        public const string BuildNumber = "1";

        public static string AppVersion
        {
            get { return Application.version; }
        }

        /// <summary>
        /// The version of the device's operating system, such as "10" for "Android OS 10 / API-29".
        /// </summary>
        public static string OsVersion
        {
            get
            {
                string os = SystemInfo.operatingSystem;
                foreach (string part in os.Split(' '))
                {
                    if (part.Length > 0 && char.IsDigit(part[0]))
                    {
                        return part;
                    }
                }
                return string.Empty;
            }
        }
    }
}
