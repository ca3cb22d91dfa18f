/*
 * Sets up pages without a #Quote element: adds a tall, borderless style for #QuoteSurvey, sets the
 * app and image paths, and loads jQuery UI synchronously.
 */
using System.Linq;
using jQueryApi;
using System.Html;
using System.Html.Data.Files;
using System.Runtime.CompilerServices;
using ZendeNex;
using Project;
namespace Webcaster
{
    public static class Main
    {
        const string Css = @"
#QuoteSurvey {
    height: 1900px !important;
    overflow: visible;
    border: none;
}
";
        public static jQueryObject DesktopEl;

        static Main()
        {
            jQuery.OnDocumentReady(delegate
            {
                // Pages with #Quote are left to Calc, so none of this setup runs there.
                if (jQuery.Select("#Quote").Length != 0)
                    return;
                MyCss.AddStyleOnce(typeof(Main).FullName, Css);
                Config.AppPath = "/sytenex/base/App";
                Config.ImgPath = "/sytenex/base/images";
                // With async false the script loads before this handler returns, and cache true
                // lets the browser reuse its stored copy.
                jQuery.Ajax(new jQueryAjaxOptions("url", "//ajax.googleapis.com/ajax/libs/jqueryui/1/jquery-ui.min.js",
                    "dataType", "script",
                    "async", false,
                    "cache", true));
            });
        }
    }
}
