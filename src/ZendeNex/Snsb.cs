using System;
using System.Html;

namespace ZendeNex
{
    public static class Snsb
    {
        /// <summary>
        /// Runs fn after the current turn, once the page has taken what this turn added.
        /// </summary>
        public static void Defer(Action fn)
        {
            Window.SetTimeout(fn, 0);
        }
    }
}
