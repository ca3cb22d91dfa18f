/*
 * Named HTML numeric character references for bullets, dashes, curly quotes and arrow triangles,
 * used inside markup strings.
 */
using System.Runtime.CompilerServices;

namespace ZendeNex
{
    [ImportedAttribute, IgnoreNamespace()]
    public static class Uc
    {
        // unicode char's
        public const string bull = "&#8226;";
        public const string mdash = "&#8212;";
        public const string ldquo = "&#8220;";
        public const string rdquo = "&#8221;";
        public const string bup = "&#9650;";
        public const string bdn = "&#9660;";
        public const string brt = "&#9654;";
        public const string blf = "&#9664;";
    }
}
