/*
 * Builds a ballpark website quote from the page's checked options and lets the visitor send it as
 * an email inquiry. Quote adds up val × mult hours for every checked radio or checkbox, stores
 * each item in the shared QData and prices the total at MinRate and MaxRate. Inquire passes QData
 * to window.parent.Calc.InquireTop, so the popup opens in the parent page's copy of this class.
 * That popup gathers and checks contact details, then a pipeline sends the mail with a spinner and
 * shows a confirmation. GenerateTable and GenerateMail read QData as it stands when they are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jQueryApi;
using System.Html;
using System.Html.Data.Files;
using System.Runtime.CompilerServices;
using System.Script.Serialization;
using System.Serialization;
using System.RegularExpressions;
using Project;
using ZendeNex;
using Rx = ZendeNex.Rx;
namespace Webcaster
{
    [IgnoreNamespace(), PreserveName()]
    public static class Calc
    {
        /// <summary>
        /// Styles added once by the static constructor: the inquiry popup, the flagged-field
        /// markers (the :after rule shows each wrapper's data-flagged text), the review table and a
        /// narrow-screen fix for radio and checkbox inputs with the mobiFix class.
        /// </summary>
        private const string Css = @"
@font-face {
	font-family: 'VeraSe';
	src: url('/sytenex/fonts/VeraSe.ttf') format('truetype');
	font-weight: normal;
	font-style: normal;
}
#EmailWrapper {
    font-family: VeraSe, Arial;
    font-size: 1em;
    line-height: 1.1;
}
.EmailHeader {
    font-family: Quicksand, Arial;
    font-size: 32px;
    margin: 5px 5px;
}
#EmailData {
    text-align: left;
}
#EmailData #email {
}
#EmailData #message {
    width: 538px;
    height: 200px;
}
#EmailData .im {
    position: relative;
    margin: 3px 0;
}
#EmailData input[type='text'] {
    width: 200px;
}
#EmailData input[type='text'], textarea {
    box-sizing: border-box;
    padding: 2px 4px;
}
.cuInfo {
	background: #fafafa;
	background: linear-gradient(to bottom, #fafafa , #f0f0f0);
	border: #ccc 1px solid;
	border-radius: 3px;
	box-shadow: 0 1px 2px #d1d1d1;
    padding: 5px;
    margin: 10px 0;
    box-sizing: border-box;
}
.InquirePop {
    width: 650px !important;
}
.req:before {
    content: '*';
    position: absolute;
    display: block;
    top: 5px;
    left: -20px;
}
.flagged:before {
    content: '*';
    position: absolute;
    display: block;
    top: 5px;
    left: -20px;
    color: #A00;
    font-weight: bold;
}
.flagged:after {
    content: attr(data-flagged);
    position: absolute;
    display: block;
    top: 0px;
    left: 230px;
    color: #A00;
    font-weight: bold;
    font-size: 90%;
    opacity: 1;
    animation-name: 'flagged';
    animation-duration: 1s;
}
.flagged input {
    color: #00D;
}
@keyframes 'flagged' {
  0% {opacity: 0}
  33% {opacity: 1}
  66% {opacity: .15}
  100% {opacity: 1}
}

/* Nice Table Css */
#Review table {
    width: 100%;
	font-family: VeraSe, Arial, Helvetica, sans-serif;
	color:#666;
	font-size: .8em;
	text-shadow: 1px 1px 0px #fff;
	background:#eaebec;
	margin: 20px 0 10px;
	border:#ccc 1px solid;
	border-radius:3px;
	box-shadow: 0 1px 2px #d1d1d1;
}
#Review table th {
	padding: 5px 12px;
	border-top:1px solid #fafafa;
	border-bottom:1px solid #e0e0e0;

	background: #ededed;
	background: linear-gradient(to bottom, #ededed , #e8e8e8);
}
#Review table th:first-child {
	text-align: left;
	padding-left:20px;
}
#Review table tr:first-child th:first-child {
	-moz-border-radius-topleft:3px;
	-webkit-border-top-left-radius:3px;
	border-top-left-radius:3px;
}
#Review table tr:first-child th:last-child {
	-moz-border-radius-topright:3px;
	-webkit-border-top-right-radius:3px;
	border-top-right-radius:3px;
}
#Review table tr {
	text-align: center;
	padding-left:20px;
}
#Review table td:first-child {
	text-align: left;
	padding-left:20px;
	border-left: 0;
}
#Review table td {
	padding: 0;
	border-top: 1px solid #ffffff;
	border-bottom:1px solid #e0e0e0;
	border-left: 1px solid #e0e0e0;

	background: #fafafa;
	background: linear-gradient(to bottom, #fafafa , #f8f8f8);;
}
#Review table td:last-child {
	text-align: left;
	padding-left:20px;
	border-left: 0;
}
#Review table tr.even td {
	background: #f6f6f6;
	background: linear-gradient(to bottom, #f6f6f6 , #f0f0f0);;
}
#Review table tr:last-child td {
	border-bottom:0;
}
#Review table tr:last-child td:first-child {
	-moz-border-radius-bottomleft:3px;
	-webkit-border-bottom-left-radius:3px;
	border-bottom-left-radius:3px;
}
#Review table tr:last-child td:last-child {
	-moz-border-radius-bottomright:3px;
	-webkit-border-bottom-right-radius:3px;
	border-bottom-right-radius:3px;
}
@media (max-width: 359px) {
    /* because weebly mobile stylesheet moves these off the screen!!! */
    input[type='radio'].mobiFix, input[type='checkbox']:not(#commentNotify).mobiFix {
        position: relative;
        left: 0;
    }
}
";
        /// <summary>
        /// Popup body; %min% and %max% are replaced with the quote range. The #name and #email
        /// wrappers carry the data-flagged message shown when validation marks them.
        /// </summary>
        const string EmailHtml = @"
<div id='EmailWrapper'>
<h2 class='EmailHeader'>Webcasting by Alex</h2>
<h3>Website development inquiry : ballpark $%min% - $%max%</h3>
<div id='Review'>
</div>
<div id='EmailData'>
<div class='cuInfo'>
<div class='im req' data-flagged='&#8226; &#8212; your name please'>
    <input id='name' type='text' placeholder='your name'/>
</div>
<div class='im req' data-flagged='&#8226; &#8212; valid email address please'>
    <input id='email' type='text' placeholder='email address'/>
</div>
<div class='im'>
    <input id='phone' type='text' placeholder='phone number'/>
</div>
</div>
<div class='im'>
    <textarea id='message' wrap='hard' placeholder='simple description of your project, best times to call, and anything else you would like to talk about'></textarea>
</div>
<div class='im'>
    <input id='cc' class='mobiFix' type='checkbox' checked/> cc you on this email
</div>
</div>
</div>
";
        /// <summary>
        /// Hourly figures multiplied by total hours: 10 hours gives a range of 460 to 550.
        /// </summary>
        const double MinRate = 46;
        const double MaxRate = 55;

        /// <summary>
        /// Shared by every method here: Quote fills items, min and max, InquireTop replaces the
        /// whole object and fills the contact fields, and the table, mail and send methods read it.
        /// </summary>
        public static QuoteData QData = new QuoteData();
        /// <summary>
        /// True below 360px of window width, the same cutoff as the max-width: 359px media query in
        /// Css.
        /// </summary>
        public static bool Mobile;

        static Calc()
        {
            jQuery.OnDocumentReady(delegate
            {
                // The document height is read once here and later caps the mobile margin.
                Mobile = jQuery.Window.GetWidth() < 360;
                var frameHt = jQuery.Document.GetHeight();
                PrefixFree.AddStyleOnce(typeof(Calc).FullName, Css);
                // The scrolling and click handlers are wired only on pages that contain #Quote.
                if (jQuery.Select("#Quote").Length > 0)
                {
                    // On mobile, the first 110px of the parent's scroll are subtracted before
                    // #Quote follows it.
                    var mobTop = Mobile ? 110 : 0;
                    jQuery.FromObject(Window.Parent).On("scroll", e =>
                    {
                        // Mobile trace: parent scrollTop 300 gives 190; scrollTop 50 gives
                        // max(-60, 0) = 0, and the next line turns that 0 into 180.
                        var top = Math.Max(jQuery.FromObject(Window.Parent).GetScrollTop() - mobTop, 0);
                        top = top == 0 && Calc.Mobile ? 180 : top;
                        // On mobile the margin is capped at the document height and set directly;
                        // on desktop it animates, and Stop(true) clears queued animations so
                        // repeated scroll events do not stack up.
                        if (Calc.Mobile)
                            top = Math.Min(frameHt, top);
                        if (Calc.Mobile)
                            jQuery.Select("#Quote").CSS(new Dictionary("margin-top", top));
                        else
                            jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", top));
                    });
                    // Places #Quote level with the parent's current scroll as soon as the page is
                    // ready, before any scroll event fires.
                    jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", jQuery.FromObject(Window.Parent).GetScrollTop() + mobTop));

                    // On desktop, clicking inside any .section moves #Quote level with that
                    // section's top.
                    if (!Calc.Mobile)
                        jQuery.Select(".section").On(jQueryEvent.CLICK, e =>
                        {
                            var target = jQuery.FromElement(e.Target);

                            var offset = target.Closest(".section").GetOffset().Top;

                            jQuery.Select("#Quote").Stop(true).Animate(new Dictionary("margin-top", offset));
                        });
                }
            });
        }

        [PreserveCase()]
        [PreserveName()]
        public static void Quote()
        {
            // The whole total is rebuilt inside Defer from the inputs' current state, so each call
            // reflects every checkbox and radio as they stand.
            Snsb.Defer(delegate
            {
                QData.items.Clear();
                var totalHours = 0d;
                var inputs = jQuery.Select("input[type='radio'],input[type='checkbox']");
                foreach (var element in inputs)
                {
                    var input = jQuery.FromElement(element);
                    // Every radio and checkbox needs an integer value attribute; it selects the
                    // mult and val inputs and forms the item key, such as "WS3".
                    var num = int.Parse(input.GetAttribute("value"));
                    var id = "WS" + num;
                    if (input.Is(":checked"))
                    {
                        // A multiplier of the form "X" plus a number borrows another item's
                        // multiplier: "X2" reads input mult2 instead of this item's own.
                        var cmult = jQuery.Select("input[name='mult" + num + "']").GetValue().Trim();
                        if (cmult[0] == 'X') cmult = jQuery.Select("input[name='mult" + int.Parse(cmult.Substr(1)) + "']").GetValue().Trim();
                        var description = input.GetAttribute("title");
                        var val = double.Parse(jQuery.Select("input[name='val" + num + "']").GetValue());
                        var mult = double.Parse(cmult ?? "0");
                        // Example: val 4 and mult 2.5 add 10 hours.
                        totalHours += val * mult;
                        // Item layout [id, mult, val, description] is the column order
                        // GenerateTable prints.
                        QData.items[id] = new List<object>(id, mult, val, description);
                    }
                    else
                    {
                        // Removes the key of an unchecked item, so only checked items remain in
                        // items.
                        Type.DeleteField(QData.items, id);
                    }
                }
                // Rounded to whole units; QData.min and max also fill the popup heading and the
                // mail subject.
                QData.min = Math.Round(totalHours * MinRate);
                QData.max = Math.Round(totalHours * MaxRate);
                jQuery.Select("#TheQuote").Html(string.Format("${0} - ${1}", QData.min, QData.max));
            });
        }

        [PreserveCase()]
        [PreserveName()]
        public static bool Inquire()
        {
            // Runs in a frame and calls the parent window's Calc, so the popup opens over the
            // parent page with this frame's quote.
            Script.Literal("window.parent.Calc.InquireTop({0})", QData);
            return false;
        }

        [PreserveCase()]
        [PreserveName()]
        public static void InquireTop(QuoteData quote)
        {
            // Replaces the shared data with the object passed in from the frame, so later steps
            // read that quote.
            QData = quote;

            Surface.SpinnerPreload();
            // Steps run in the order added: the OK/Cancel popup, then a required true result,
            // spinner on, the mail send, spinner off and a confirmation popup showing sntmsg.
            new Await().AddAw(Pop.OkCancelAw, po =>
            {
                po.Msg = EmailHtml.Replace("%min%", quote.min.ToString()).Replace("%max%", quote.max.ToString());

                po.NoRetKey = true;
                po.NoEscKey = true;
                po.Classes = "InquirePop";
                po.OkFace = "Submit";
                // Used both by Submit and as the blur handler of #name and #email; setting
                // PreventOk to true keeps the popup open.
                po.OkFn = e =>
                {
                    po.PreventOk = false;
                    // Clears earlier flags first, so only fields that fail this run stay marked.
                    po.Pop.Element.Find(".flagged").RemoveClass("flagged");

                    QData.name = jQuery.Select("#name").GetValue().Trim();
                    QData.email = jQuery.Select("#email").GetValue().Trim();
                    QData.phone = jQuery.Select("#phone").GetValue().Trim();
                    QData.message = jQuery.Select("#message").GetValue().Trim();
                    QData.cc = jQuery.Select("#cc").Is(":checked");
                    // The name is escaped through HtmlText before it goes into the confirmation
                    // HTML.
                    QData.sntmsg = string.Format("Hi {0},<br><br>Your inquiry has been sent. You will be contacted soon.", HtmlText(QData.name));

                    // Email is checked before name, and each failure calls Focus, so when both
                    // fail the focus ends on #name.
                    if (!Rx.EmailFilter.Test(QData.email))
                    {
                        var jo = jQuery.Select("#email");
                        // On blur a field is only flagged once it has had focus ("benThere"), so
                        // fields the visitor has not reached yet are not marked; Submit checks all.
                        if (e.Type != jQueryEvent.BLUR || (bool)jo.GetDataValue("benThere"))
                        {
                            jo.Focus().Closest("div").AddClass("flagged");
                            po.PreventOk = true;
                        }
                    }

                    // An empty or whitespace-only name fails, since the value was trimmed above.
                    if (string.IsNullOrEmpty(QData.name))
                    {
                        var jo = jQuery.Select("#name");
                        if (e.Type != jQueryEvent.BLUR || (bool)jo.GetDataValue("benThere"))
                        {
                            jo.Focus().Closest("div").AddClass("flagged");
                            po.PreventOk = true;
                        }
                    }
                };
                // Runs after the popup markup exists: the review table is appended and handlers
                // are rebound with Off first, so reopening the popup does not attach them twice.
                Snsb.Defer(delegate
                {
                    jQuery.Select("#Review").Append(GenerateTable());

                    // Focus sets benThere, so a field is checked on blur only once the visitor has
                    // entered it.
                    jQuery.Select("#name,#email").Off(jQueryEvent.BLUR).On(jQueryEvent.BLUR, po.OkFn)
                        .Off(jQueryEvent.FOCUS).On(jQueryEvent.FOCUS, e => { jQuery.FromElement(e.Target).Data("benThere", true); });
                    // Moves focus to the first input of the popup.
                    po.Pop.Element.Find("input").First().Click().Focus();
                });
            })
                .AddAw<bool>(Await.RequireResultAw, true)
                .AddFn(Surface.SpinnerOn)
                .AddAw(SendTheMailAw)
                .AddFn(Surface.SpinnerOff)
                .AddDl(delegate(Await aw) { Pop.OkAw(aw, QData.sntmsg); })
                .Commit();
        }

        /// <summary>
        /// Builds a new table on each call: a header row, then one row per item from list positions
        /// 0 to 3, so "#" shows the multiplier and "hours" shows val.
        /// </summary>
        static jQueryObject GenerateTable()
        {
            var html = jQuery.FromHtml("<table cellspacing='2' cellpadding='2' border='0'/>");
            var tr = jQuery.FromHtml("<tr/>").AppendTo(html);
            jQuery.FromHtml("<th/>").Html("item").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("#").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("hours").AppendTo(tr);
            jQuery.FromHtml("<th/>").Html("description").AppendTo(tr);
            foreach (var km in QData.items)
            {
                tr = jQuery.FromHtml("<tr/>").AppendTo(html);
                jQuery.FromHtml("<td align='center'/>").Html(km.Value[0].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td align='center'/>").Html(km.Value[1].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td align='center'/>").Html(km.Value[2].ToString()).AppendTo(tr);
                jQuery.FromHtml("<td/>").Html(km.Value[3].ToString()).AppendTo(tr);
            }
            return html;
        }

        /// <summary>
        /// Mail body: escaped contact fields, cc as "true" or "false", the message in a pre block
        /// and the review table's HTML.
        /// </summary>
        static string GenerateMail()
        {
            string html = "";
            html += string.Format("<div>name: {0}</div>", HtmlText(QData.name));
            html += string.Format("<div>email: {0}</div>", HtmlText(QData.email));
            html += string.Format("<div>phone: {0}</div>", HtmlText(QData.phone));
            html += string.Format("<div>cc: {0}</div>", QData.cc ? "true" : "false");
            html += string.Format("<pre>{0}</pre>", HtmlText(QData.message));
            html += GenerateTable().GetHtml();

            return html;
        }

        /// <summary>
        /// Escapes text by setting it as a div's text and reading back its HTML; null becomes an
        /// empty string.
        /// </summary>
        private static string HtmlText(string text)
        {
            return jQuery.FromHtml("<div/>").Text(text ?? "").GetHtml();
        }

        /// <summary>
        /// Sends to a fixed inbox, from the visitor's address, with a subject holding name and
        /// range, such as "Website Quote - Sam $460 to $550".
        /// </summary>
        static void SendTheMailAw(Await awp)
        {
            var email = new SendMailData();
            email.to = "quotes@mail.example";
            email.from = QData.email;
            email.subject = string.Format("Website Quote - {0} ${1} to ${2} ", QData.name, QData.min, QData.max);
            email.content = GenerateMail();
            // The visitor gets a copy only when the cc checkbox was ticked.
            if (QData.cc)
                email.cc = QData.email;
            CloudMail.SendMailAw(awp, email);
        }
        [PreserveName()]
        [PreserveCase()]
        public static void Next()
        {
        }
    }

    /// <summary>
    /// Quote and contact state carried from the frame to the parent and into the mail.
    /// </summary>
    public class QuoteData
    {
        /// <summary>
        /// Keyed "WS" plus the input's value; each entry is [id, mult, val, description].
        /// </summary>
        public Dictionary<string, List<object>> items = (Dictionary<string, List<object>>)new Dictionary();
        public double min;
        public double max;
        public string name;
        public string email;
        public string phone;
        public string message;
        public bool cc;
        public string sntmsg;
    }
}
