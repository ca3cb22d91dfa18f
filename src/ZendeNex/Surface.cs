using jQueryApi;
using Project;

namespace ZendeNex
{
    /// <summary>
    /// A spinner in the middle of the page while the visitor waits; its image is under Config.ImgPath.
    /// </summary>
    public static class Surface
    {
        private static jQueryObject Spinner;

        /// <summary>
        /// Builds the spinner, so that its image is loaded before it is shown.
        /// </summary>
        public static void SpinnerPreload()
        {
            if (Spinner == null)
                Spinner = jQuery.FromHtml("<img style='position:fixed;top:45%;left:50%;z-index:2000' src='" + Config.ImgPath + "/spinner.gif'/>");
        }

        public static void SpinnerOn()
        {
            SpinnerPreload();
            jQuery.Select("body").Append(Spinner);
        }

        public static void SpinnerOff()
        {
            Spinner.Remove();
        }
    }
}
