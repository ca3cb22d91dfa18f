using System.RegularExpressions;

namespace ZendeNex
{
    public static class Rx
    {
        // one @, no spaces, and a dot in the domain
        public static RegExp EmailFilter = new RegExp(@"^[^\s@]+@[^\s@]+\.[^\s@]+$");
    }
}
