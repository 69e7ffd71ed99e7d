namespace MelriLor.Core.BaseAppLib
{
    /// <summary>
    /// App version numbers, "major.minor.patch", as integers that compare in version order.
    /// </summary>
    public static class AppVersion
    {
        // Each part takes three digits of the integer
        private const int PartRange = 1000;
        private const int PartCount = 3;

        /// <summary>"1.12.3" becomes 1012003. Missing parts count as 0, and text after a part's digits is ignored.</summary>
        public static int ToInteger(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return 0;
            }

            string[] parts = version.Trim().Split('.');
            int result = 0;
            for (int i = 0; i < PartCount; i++)
            {
                int part = 0;
                if (i < parts.Length)
                {
                    string digits = parts[i];
                    int end = 0;
                    while (end < digits.Length && char.IsDigit(digits[end]))
                    {
                        end++;
                    }
                    int.TryParse(digits.Substring(0, end), out part);
                }
                if (part < 0)
                {
                    part = 0;
                }
                else if (part >= PartRange)
                {
                    part = PartRange - 1;
                }
                result = result * PartRange + part;
            }

            return result;
        }
    }
}
