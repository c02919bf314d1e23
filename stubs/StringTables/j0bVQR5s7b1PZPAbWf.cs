// Stand-in for the obfuscator's string table that PrinterHookWinAPI reads its hidden strings from.
// The hidden strings are not decoded and no text is put in their place: every id gives string.Empty.
namespace egLCfFrGloYRKvUHRy
{
    internal static class j0bVQR5s7b1PZPAbWf
    {
        internal static string reicwGs1lu(int id)
        {
            return string.Empty;
        }
    }
}
