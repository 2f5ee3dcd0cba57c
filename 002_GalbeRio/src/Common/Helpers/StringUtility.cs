namespace GalbeRio.Common.Helpers
{
    /// <summary>
    /// String helpers, callable as extension methods.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// Cuts the text to at most maxLength characters; null stays null.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Upper-cases the first character and leaves the rest as it is.
        /// </summary>
        public static string CapitalizeFirstLetter(this string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Puts a space before each upper-case letter that follows a lower-case one:
        /// "PaidLeave" becomes "Paid Leave".
        /// </summary>
        public static string SplitCamelCase(this string value)
        {
            return value == null ? null : System.Text.RegularExpressions.Regex.Replace(value, "(?<=[a-z])(?=[A-Z])", " ");
        }

        /// <summary>
        /// The UTF-8 text that a Base64 string encodes.
        /// </summary>
        public static string Base64Decode(this string value)
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value));
        }
    }
}
