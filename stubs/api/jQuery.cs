// Stand-in for Script#'s jQuery and System.Html API (not served by any registry): declarations of the members
// that src/ calls, mapped to the JavaScript of jQuery, jQuery UI and the browser.
using System;
using System.Runtime.CompilerServices;

namespace System.Html
{
    public class Element { }
    [ScriptName("window")]
    public static class Window
    {
        public static object Parent;
        public static extern int SetTimeout(Action callback, int milliseconds);
    }
}

namespace System.Html.Data.Files { }

namespace jQueryApi
{
    using System.Html;
    using System.Collections.Generic;

    public delegate void jQueryEventHandler(jQueryEvent e);

    [ScriptName("$")]
    public static class jQuery
    {
        [ScriptAlias("$")] public static extern jQueryObject Select(string selector);
        [ScriptAlias("$")] public static extern jQueryObject FromHtml(string html);
        [ScriptAlias("$")] public static extern jQueryObject FromElement(Element element);
        [ScriptAlias("$")] public static extern jQueryObject FromObject(object o);
        [ScriptAlias("$")] public static extern void OnDocumentReady(Action callback);
        [ScriptAlias("$(window)")] public static jQueryObject Window;
        [ScriptAlias("$(document)")] public static jQueryObject Document;
        /// <summary>
        /// Ajax returns nothing in this stub, unlike jQuery.ajax, which returns the jqXHR request
        /// object.
        /// </summary>
        public static extern void Ajax(jQueryAjaxOptions options);
    }

    [ScriptName("Object")]
    public class jQueryAjaxOptions { public extern jQueryAjaxOptions(params object[] nameValuePairs); }

    public class jQueryEvent
    {
        public const string CLICK = "click";
        public const string BLUR = "blur";
        public const string FOCUS = "focus";
        public Element Target;
        public string Type;
    }

    /// <summary>
    /// Only Top is declared here, though jQuery's offset() gives left as well as top.
    /// </summary>
    public class jQueryPosition { public double Top; }

    public class jQueryObject
    {
        public int Length;
        public extern Enumerator<Element> GetEnumerator();
        public extern jQueryObject On(string eventName, jQueryEventHandler handler);
        public extern jQueryObject Off(string eventName);
        [ScriptName("css")] public extern jQueryObject CSS(object properties);
        public extern jQueryObject Stop(bool clearQueue);
        public extern jQueryObject Animate(object properties);
        [ScriptName("scrollTop")] public extern int GetScrollTop();
        [ScriptName("width")] public extern int GetWidth();
        [ScriptName("height")] public extern int GetHeight();
        [ScriptName("offset")] public extern jQueryPosition GetOffset();
        [ScriptName("attr")] public extern string GetAttribute(string name);
        [ScriptName("val")] public extern string GetValue();
        [ScriptName("data")] public extern object GetDataValue(string key);
        [ScriptName("html")] public extern string GetHtml();
        public extern jQueryObject Data(string key, object value);
        public extern jQueryObject Html(string html);
        public extern jQueryObject Text(string text);
        public extern bool Is(string selector);
        public extern jQueryObject Closest(string selector);
        public extern jQueryObject Find(string selector);
        public extern jQueryObject First();
        public extern jQueryObject AddClass(string className);
        public extern jQueryObject RemoveClass(string className);
        public extern jQueryObject Focus();
        public extern jQueryObject Click();
        public extern jQueryObject Append(jQueryObject content);
        public extern jQueryObject AppendTo(jQueryObject target);
        public extern jQueryObject Remove();
        // jQuery UI's dialog: options, or a method name such as "close"
        public extern jQueryObject Dialog(object options);
    }
}
