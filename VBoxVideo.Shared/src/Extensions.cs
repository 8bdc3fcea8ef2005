/*
 * Checks that a string holds none of the listed characters and, optionally, no character above
 * 0x7F apart from the degree sign.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace VBoxVideo.Shared;

public static class Extensions
{
    [ExcludeFromCodeCoverage]
    public static bool CheckForRestrictedCharacters(this string value, char[] invalidCharacters = null, bool checkForExtendedCharacters = true, bool allowDegreeSymbol = true)
    {
        var result = true;
        // A null list falls back to the nine characters reserved in Windows file names.
        if (invalidCharacters == null)
            invalidCharacters = new[] { '\\', '/', ':', '*', '?', '<', '>', '"', '|' };

        var isExtended = false;

        if (checkForExtendedCharacters)
        {
            foreach (var c in value.Where(c => c > 0x7F))
            {
                if (allowDegreeSymbol && c == 0xb0)
                    continue;

                isExtended = true;
                break;
            }
        }

        var matchingCharacters = invalidCharacters.Where(c => value.IndexOf(c) != -1);

        // Example: "25°C" passes while allowDegreeSymbol is true, since 0xB0 is skipped; "a/b"
        // fails on '/'; an empty string passes.
        if (isExtended || matchingCharacters.Count() > 0)
            result = false;

        return result;
    }
}
