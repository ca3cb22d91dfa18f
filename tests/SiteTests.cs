/*
 * Checks the built site end to end through WebDriver. The constructor launches node on
 * stubs/site.js and blocks until the site's first output line gives its address. Each test calls
 * Open before anything else, since driver stays null until then. Open waits for jQuery UI in the
 * outer page and then works inside the QuoteSurvey frame, while the inquiry dialog appears in the
 * outer page, so tests switch between the frame and the default content as they go. Expected
 * quotes are computed from the page's own hours and multipliers rather than fixed, and mail the
 * page sends is checked as files written to the outbox.
 */
using System.Diagnostics;
using System.Text.Json;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Chromium;
using OpenQA.Selenium.Support.UI;
using Xunit;

// Each test runs the built script in the real pages: the site stand-in on a free loopback port with a fresh
// outbox, and headless Chromium with the CDN's host mapped to it.
public class SiteTests : IDisposable
{
    /// <summary>
    /// Climbs from the test binary's folder through its parents until one holds stubs/site.js,
    /// which then serves as the site's working directory.
    /// </summary>
    static string Root(string dir) => File.Exists(dir + "/stubs/site.js") ? dir : Root(Path.GetDirectoryName(dir));
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets an empty outbox of its own,
    /// which Dispose deletes along with its files.
    /// </summary>
    readonly string outbox = Directory.CreateTempSubdirectory().FullName;
    readonly Process site;
    readonly string url;
    ChromeDriver driver;

    public SiteTests()
    {
        // Port 0 goes in as the first argument and the outbox as the second; ReadLine waits for
        // the site's first output line, and the third space-separated word of that line is taken
        // as the base address, so the line has to come before anything else on stdout.
        site = Process.Start(new ProcessStartInfo("node", $"stubs/site.js 0 {outbox}")
            { WorkingDirectory = Root(AppContext.BaseDirectory), RedirectStandardOutput = true });
        url = site.StandardOutput.ReadLine().Split(' ')[2];
    }

    public void Dispose()
    {
        // driver is still null when a test failed or ended before Open, hence the null-conditional
        // Quit.
        driver?.Quit();
        site.Kill();
        Directory.Delete(outbox, true);
    }

    // Opens the outer page, waits until Main's request has brought jQuery UI, and enters the calculator's frame.
    void Open(int width = 1200)
    {
        var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
        options.AddArguments("--headless", "--no-sandbox", "--disable-quic", "--disable-background-networking",
            $"--window-size={width},800", $"--host-resolver-rules=MAP ajax.googleapis.com {new Uri(url).Authority}");
        if (width < 500) // headless windows are at least 500 px wide; a narrower one is emulated
            options.EnableMobileEmulation(new ChromiumMobileEmulationDeviceSettings { Width = width, Height = 800, PixelRatio = 1, UserAgent = "narrow" });
        driver = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver"), options);
        driver.Navigate().GoToUrl(url);
        Until(() => (bool)Js("return !!($.ui && $.ui.dialog)"));
        driver.SwitchTo().Frame("QuoteSurvey");
        // Inside the frame, Calc and the #Quote box must both exist before any Tick.
        Until(() => (bool)Js("return !!window.Calc && $('#Quote').length > 0"));
    }

    object Js(string script, params object[] args) => driver.ExecuteScript(script, args);
    /// <summary>
    /// Polls for up to 10 seconds; past that, WebDriverWait throws WebDriverTimeoutException and
    /// the test fails.
    /// </summary>
    void Until(Func<bool> condition) => new WebDriverWait(driver, TimeSpan.FromSeconds(10)).Until(_ => condition());
    /// <summary>
    /// Items are inputs with a title attribute whose value is the item number.
    /// </summary>
    void Tick(int item) => driver.FindElement(By.CssSelector($"input[title][value='{item}']")).Click();
    void QuoteShows(string range) => Until(() => driver.FindElement(By.Id("TheQuote")).Text == range);
    /// <summary>
    /// Reads the live value property, so values the page has set since loading are the ones used.
    /// </summary>
    double Input(string name) => double.Parse(driver.FindElement(By.Name(name)).GetDomProperty("value"));
    double MarginTop() => Convert.ToDouble(Js("return parseFloat($('#Quote').css('margin-top'))"));
    void Button(string face) => driver.FindElement(By.XPath($"//button[text()='{face}']")).Click();

    // The range at 46 and 55 a hour of the items' hours times multipliers, read from the page (item 5's is X2).
    string Range(params int[] items)
    {
        // For items 1 and 4, hours = val1 × mult1 + val4 × mult4; a total of 10 hours gives "$460
        // - $550".
        var hours = items.Sum(n => Input("val" + n) * Input("mult" + (n == 5 ? 2 : n)));
        return $"${Math.Round(hours * 46)} - ${Math.Round(hours * 55)}";
    }

    string Inquire(params int[] items)
    {
        // The range is read before ticking and returned, so callers can compare it with the dialog
        // heading and the mail subject.
        var range = Range(items);
        foreach (var item in items)
            Tick(item);
        QuoteShows(range);
        OpenDialog();
        return range;
    }

    // Clicks Inquire once the quote box has stopped moving, and waits for the dialog in the outer page.
    void OpenDialog()
    {
        Until(() => !(bool)Js("return $('#Quote').is(':animated')"));
        driver.FindElement(By.LinkText("Inquire")).Click();
        driver.SwitchTo().DefaultContent();
        Until(() => (bool)Js("return $('.InquirePop #Review tr').length > 0"));
    }

    [Fact]
    public void OuterPageSizesTheFrameAndLoadsJQueryUIFromTheCdnAddress()
    {
        Open();
        driver.SwitchTo().DefaultContent();
        // The outer page sets the frame to 1900 px; WebDriver returns the number as a long.
        Assert.Equal(1900L, Js("return $('#QuoteSurvey').height()"));
        // Resource timing keeps the CDN's name even though the host rule sent the request to the
        // local site, so this shows the page asked for that address.
        Assert.Equal(true, Js("return performance.getEntriesByType('resource').some(e => e.name == arguments[0])",
            "http://ajax.googleapis.com/ajax/libs/jqueryui/1/jquery-ui.min.js"));
    }

    [Fact]
    public void QuotePricesTheTickedItemsAndDropsUnticked()
    {
        Open();
        foreach (var item in new[] { 1, 2, 3, 4, 5 })
            Tick(item);
        // Item 3 is ticked but left out of the expected range; unticking 2 must then drop it from
        // both the shown quote and the keys of Calc.qData.items.
        QuoteShows(Range(1, 2, 4, 5));
        Tick(2);
        QuoteShows(Range(1, 4, 5));
        Assert.Equal(new object[] { "WS1", "WS4", "WS5" }, (IEnumerable<object>)Js("return Object.keys(Calc.qData.items)"));
    }

    [Fact]
    public void QuoteBoxFollowsSectionClicksAndTheOuterPageScroll()
    {
        Open();
        // Clicking the second section's heading should bring the quote box's top margin to that
        // section's offset, within 1 px.
        driver.FindElements(By.CssSelector(".section h2"))[1].Click();
        var offset = Convert.ToDouble(Js("return $('.section').eq(1).offset().top"));
        Until(() => Math.Abs(MarginTop() - offset) < 1);
        driver.SwitchTo().DefaultContent();
        // Scrolling the outer page by 600 px should then set the margin to exactly 600.
        Js("scrollTo(0, 600)");
        driver.SwitchTo().Frame("QuoteSurvey");
        Until(() => MarginTop() == 600);
    }

    [Fact]
    public void QuoteBoxOnANarrowWindowMovesAtOnce()
    {
        Open(340);
        Until(() => !(bool)Js("return $('#Quote').is(':animated')"));
        // The scroll, the dispatched scroll event and the read all run in one script, so 180 is
        // the margin with no animation in between.
        Assert.Equal(180.0, Convert.ToDouble(Js(
            "parent.scrollTo(0, 50); parent.dispatchEvent(new Event('scroll')); return parseFloat($('#Quote').css('margin-top'))")));
    }

    [Fact]
    public void InquireOpensTheDialogInTheOuterPageWithTheQuote()
    {
        Open();
        // The heading carries "ballpark" and the range, and the review table's last column names
        // items 1 and 4 in order.
        Assert.Contains("ballpark " + Inquire(1, 4), driver.FindElement(By.CssSelector(".InquirePop h3")).Text);
        Assert.Equal(new object[] { "Home page", "Custom design" },
            (IEnumerable<object>)Js("return $('#Review td:last-child').map((i, td) => td.textContent).get()"));
    }

    [Fact]
    public void InquiryFlagsAnEmptyNameAndAnInvalidEmailAndSendsNothing()
    {
        Open();
        Inquire(1);
        // Moving focus to the email field while the name is still empty makes the page flag the
        // name field.
        driver.FindElement(By.Id("email")).Click();
        Until(() => (bool)Js("return $('#name').parent().hasClass('flagged')"));
        driver.FindElement(By.Id("name")).SendKeys("Ann");
        // "ann@" has nothing after the @, so it fails Rx.EmailFilter, and Submit flags the email
        // field instead of sending.
        driver.FindElement(By.Id("email")).SendKeys("ann@");
        Button("Submit");
        Assert.Equal(true, Js("return $('#email').parent().hasClass('flagged')"));
        // The half-second pause gives any request time to land before the checks that the dialog
        // stayed open and the outbox is empty.
        Thread.Sleep(500);
        Assert.Equal(true, Js("return $('.InquirePop').is(':visible')"));
        Assert.Empty(Directory.GetFiles(outbox));
    }

    [Fact]
    public void InquiryMailsTheQuoteOrCancelsIt()
    {
        Open();
        var range = Inquire(1);
        // Cancel must also send nothing; the dialog is then reopened from inside the frame.
        Button("Cancel");
        Thread.Sleep(500);
        Assert.Empty(Directory.GetFiles(outbox));
        driver.SwitchTo().Frame("QuoteSurvey");
        OpenDialog();
        // Angle brackets in the name check that the mail content escapes them, while the subject
        // and the greeting keep them as typed.
        driver.FindElement(By.Id("name")).SendKeys("Ann <Lee>");
        Button("Submit");
        // Submit with the email still empty flags that field.
        Assert.Equal(true, Js("return $('#email').parent().hasClass('flagged')"));
        driver.FindElement(By.Id("email")).SendKeys("ann@site.example");
        Button("Submit");
        Until(() => driver.FindElements(By.XPath("//div[contains(@class,'ui-dialog')]//*[starts-with(text(),'Hi Ann <Lee>,')]")).Count > 0);
        // Single fails unless exactly one mail was written.
        var mail = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Directory.GetFiles(outbox).Single()));
        Assert.Equal("quotes@mail.example", mail["to"]);
        Assert.Equal("ann@site.example", mail["from"]);
        Assert.Equal("ann@site.example", mail["cc"]);
        // With a range of "$46 - $55", the subject would be "Website Quote - " plus the name, then
        // "$46 to $55 " with its trailing space.
        Assert.Equal($"Website Quote - Ann <Lee> {range.Replace(" - ", " to ")} ", mail["subject"]);
        Assert.Contains("<div>name: Ann &lt;Lee&gt;</div>", mail["content"]);
        Assert.Contains("<td>Home page</td>", mail["content"]);
    }
}
