using System;
using System.Collections.Generic;
using jQueryApi;

namespace ZendeNex
{
    /// <summary>
    /// What the set-up function given to Pop.OkCancelAw fills in before the dialog opens.
    /// </summary>
    public class PopOptions
    {
        public string Msg;
        public string Classes;
        public string OkFace;
        public jQueryEventHandler OkFn;
        public bool PreventOk;
        public bool NoEscKey;
        public bool NoRetKey;
        public Pop Pop;
    }

    /// <summary>
    /// Modal jQuery UI dialogs that go on with an Await chain once closed.
    /// </summary>
    public class Pop
    {
        public jQueryObject Element = jQuery.FromHtml("<div/>");

        /// <summary>
        /// OK runs po.OkFn and, unless it set po.PreventOk, goes on with result true; Cancel goes on with false.
        /// </summary>
        public static void OkCancelAw(Await aw, Action<PopOptions> setup)
        {
            var po = new PopOptions();
            po.Pop = new Pop();
            setup(po);
            aw.Result = false;
            jQueryEventHandler ok = e =>
            {
                if (po.OkFn != null)
                    po.OkFn(e);
                if (!po.PreventOk)
                    Close(po.Pop, aw, true);
            };
            Open(po.Pop, aw, po.Msg, po.Classes, !po.NoEscKey,
                new Dictionary(po.OkFace ?? "OK", ok, "Cancel", (jQueryEventHandler)delegate { Close(po.Pop, aw, false); }));
        }

        public static void OkAw(Await aw, string msg)
        {
            var pop = new Pop();
            Open(pop, aw, msg, "", true, new Dictionary("OK", (jQueryEventHandler)delegate { Close(pop, aw, true); }));
        }

        private static void Open(Pop pop, Await aw, string msg, string classes, bool escKey, Dictionary buttons)
        {
            pop.Element.Html(msg).Dialog(new Dictionary("modal", true, "dialogClass", classes, "closeOnEscape", escKey,
                "buttons", buttons, "close", (Action)delegate { pop.Element.Dialog("destroy").Remove(); aw.Done(); }));
        }

        private static void Close(Pop pop, Await aw, bool result)
        {
            aw.Result = result;
            pop.Element.Dialog("close");
        }
    }
}
