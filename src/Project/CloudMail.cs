using System;
using jQueryApi;
using ZendeNex;

namespace Project
{
    public class SendMailData
    {
        public string to;
        public string from;
        public string subject;
        public string content;
        public string cc;
    }

    public static class CloudMail
    {
        /// <summary>
        /// Posts the mail to the app server's mail service; the chain goes on when the server answers success.
        /// </summary>
        public static void SendMailAw(Await aw, SendMailData mail)
        {
            jQuery.Ajax(new jQueryAjaxOptions("url", Config.AppPath + "/SendMail", "type", "POST", "data", mail,
                "success", (Action)delegate { aw.Done(); }));
        }
    }
}
