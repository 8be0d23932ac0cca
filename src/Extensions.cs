using System;
using System.Text.RegularExpressions;

namespace TeltaTia.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// True when every bit of flag is set in value, as Enum.HasFlag.
        /// </summary>
        public static bool HasFlag<T>(this Enum value, T flag)
        {
            var bits = Convert.ToUInt64(flag);
            return (Convert.ToUInt64(value) & bits) == bits;
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// "NoConnection" gives "No Connection".
        /// </summary>
        public static string SeparateWordsByCapitalLetters(string value)
        {
            return Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }
    }
}
