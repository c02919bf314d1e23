// Stand-in for the obfuscator's string table that EncryptHelper reads its hidden strings from.
// The hidden strings are not decoded and no text is put in their place: every id gives string.Empty.
namespace StringResources
{
    internal static class ResourceStrings
    {
        internal static object KSJlZehap(int id)
        {
            return string.Empty;
        }
    }
}
