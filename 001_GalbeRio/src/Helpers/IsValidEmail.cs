using System.Text.RegularExpressions;
using GalbeRio.Common;

namespace GalbeRio.Helpers
{
    /// <summary>
    /// E-mail address check shared by the forms that ask for one.
    /// </summary>
    public static class IsValidEmail
    {
        /// <summary>
        /// True when the whole text is one e-mail address, in any letter case. Null or empty text
        /// gives false.
        /// </summary>
        public static bool Check(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            return Regex.IsMatch(email, Constants.REGEX_EMAIL, RegexOptions.IgnoreCase);
        }
    }
}
