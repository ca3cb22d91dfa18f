namespace Project
{
    /// <summary>
    /// Site settings, set by the outer page at start.
    /// </summary>
    public static class Config
    {
        // the app server, with the mail service under it
        public static string AppPath;
        // the site's images, the spinner among them
        public static string ImgPath;
    }
}
