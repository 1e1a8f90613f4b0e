using System;

public static class StringExtensions
{
    /// <summary>
    /// Returns the remaining string from given index if there is enough characters. If not it returns an empty string.
    /// Alternative: var lowerCase = "StringExtension";  string subWord = lowerCase[6..]; (Only available from C# 8.0)
    /// </summary>
    public static string RemainingFrom(this string s, int index, bool excludeIndex)
    {
        // Example: "abcdef" at index 2 gives "cdef", or "def" with excludeIndex. An index at or
        // past the end gives "".
        int indexPlus = (excludeIndex) ? 1 : 0; 
        int remainingChars = s.Length - index - indexPlus;
        if (remainingChars > 0)
        {
            return s.Substring(index + indexPlus, remainingChars);
        }
        return "";
    }
    
    /// <summary>
    /// Same as String.Contains() but you can pass string comparison.
    /// Like: "test".Contains("TE", StringComparison.CurrentCultureIgnoreCase);
    /// </summary>
    public static bool Contains(this String source, string toCheck, StringComparison comp) {
        // A null source makes the comparison false, so it returns false.
        return source?.IndexOf(toCheck, comp) >= 0;
    }
}
