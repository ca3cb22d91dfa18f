using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;

namespace ZendeNex
{
    public static class MyCss
    {
        private static Dictionary<string, bool> Added = (Dictionary<string, bool>)new Dictionary();

        /// <summary>
        /// Adds css to the page in a style element; later calls with the same id add nothing.
        /// </summary>
        public static void AddStyleOnce(string id, string css)
        {
            if (Added[id])
                return;
            Added[id] = true;
            jQuery.Select("head").Append(jQuery.FromHtml("<style/>").Text(css));
        }
    }

    // in this namespace, so that it does not replace the prefixfree script's global PrefixFree
    public static class PrefixFree
    {
        /// <summary>
        /// MyCss.AddStyleOnce after prefixfree gives the css this browser's prefixes.
        /// </summary>
        public static void AddStyleOnce(string id, string css)
        {
            MyCss.AddStyleOnce(id, (string)Script.Literal("PrefixFree.prefixCSS({0})", css));
        }
    }
}
