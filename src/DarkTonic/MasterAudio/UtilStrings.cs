/*
 * Static string helpers: one trims surrounding whitespace and returns an empty string for null or
 * empty input, the other escapes ampersands, apostrophes and double quotes as XML entities.
 */
using System;

// ReSharper disable once CheckNamespace
namespace DarkTonic.MasterAudio {
    public static class UtilStrings
    {
        public static string TrimSpace(string untrimmed)
        {
            if (string.IsNullOrEmpty(untrimmed))
            {
                return string.Empty;
            }

            return untrimmed.Trim();
        }

        public static string ReplaceUnsafeChars(string source)
        {
            // Ampersands are escaped first; doing this after the other two replacements would turn
            // the & inside &apos; and &quot; into &amp;.
            source = source.Replace("&", "&amp;");
            source = source.Replace("\'", "&apos;");
            source = source.Replace("\"", "&quot;");

            return source;
        }
    }
}
