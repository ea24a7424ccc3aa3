using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MySqlConnector;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GradeMaster.Tests;

/// <summary>The running site (started with start.sh when it is not up) and its database.</summary>
public static class Site
{
    public const string Url = "http://127.0.0.1:8080/";
    public static readonly string Root = FindRoot();
    /// <summary>
    /// Lazy runs Start at most once per run. If Start throws, the exception is cached, and every
    /// later call rethrows it without trying again.
    /// </summary>
    private static readonly Lazy<bool> Started = new(Start);

    public static void EnsureStarted() => _ = Started.Value;

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // This walks up from the test binaries to the folder that holds start.sh. If no folder has
        // it, dir becomes null and the walk throws.
        while (!File.Exists(Path.Combine(dir.FullName, "start.sh")))
            dir = dir.Parent;
        return dir.FullName;
    }

    private static bool Start()
    {
        try
        {
            using var http = new HttpClient();
            // A success from the login page means the site is up. A refused connection arrives
            // from Result as an AggregateException; it, like any failure status, leads to running
            // start.sh.
            if (http.GetAsync(Url + "frmLogin.aspx").Result.IsSuccessStatusCode)
                return true;
        }
        catch (AggregateException) { }
        using var start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "start.sh")));
        // Nothing polls after this, so the site must already be answering when start.sh exits.
        start.WaitForExit();
        if (start.ExitCode != 0)
            throw new InvalidOperationException("start.sh failed");
        return true;
    }

    /// <summary>
    /// Read again on every use, from the site's own web.config, so the tests query the same
    /// database the site uses. First throws when no "GradeMaster" entry exists.
    /// </summary>
    private static string ConnectionString =>
        XDocument.Load(Path.Combine(Root, "src", "web.config")).Descendants("add")
            .First(e => (string)e.Attribute("name") == "GradeMaster").Attribute("connectionString").Value;

    public static object Scalar(string sql, params (string, object)[] args)
    {
        EnsureStarted();
        using var connection = new MySqlConnection(ConnectionString);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        foreach (var (name, value) in args)
            command.Parameters.AddWithValue(name, value);
        // Returns the first column of the first row: null when there are no rows, DBNull when the
        // value is NULL.
        return command.ExecuteScalar();
    }

    /// <summary>
    /// COUNT(*) and LAST_INSERT_ID come back as 64-bit values. Convert turns null into 0 and throws
    /// on DBNull.
    /// </summary>
    public static int Id(string sql, params (string, object)[] args) => Convert.ToInt32(Scalar(sql, args));

    /// <summary>A new name, so that tests never meet each other's rows.</summary>
    public static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..8];

    /// <summary>A specification with one test type in a new category, and paras of that test type.</summary>
    public static Fixture NewSpecification(params (string Name, int DataType)[] paras)
    {
        var f = new Fixture { Spec = Unique("Spec"), Category = Unique("Cat"), TestType = Unique("Type") };
        // The INSERT returns no result set, so the scalar is the SELECT's. LAST_INSERT_ID is kept
        // per connection, so it is this insert's id.
        f.SpecId = Id("INSERT INTO tbSpecification (SpecNm) VALUES (@n); SELECT LAST_INSERT_ID()", ("@n", f.Spec));
        f.CategoryId = Id("INSERT INTO tbTestCategory (TestCatNm) VALUES (@n); SELECT LAST_INSERT_ID()", ("@n", f.Category));
        f.TestTypeId = NewTestType(f.CategoryId, f.TestType);
        foreach (var (name, dataType) in paras)
            f.ParaIds.Add(Id("INSERT INTO tbParaMaster (TestTypeID, ParaNm, ParaDataType) VALUES (@t, @n, @d); SELECT LAST_INSERT_ID()",
                ("@t", f.TestTypeId), ("@n", name), ("@d", dataType)));
        return f;
    }

    public static int NewTestType(int categoryId, string name) =>
        Id("INSERT INTO tbTestTypeMaster (TestCatID, TestTypeNm) VALUES (@c, @n); SELECT LAST_INSERT_ID()", ("@c", categoryId), ("@n", name));

    /// <summary>Puts the fixture's test type into a new grade of its specification, as stored rows.</summary>
    public static int AddGrade(Fixture f, string description = "")
    {
        // Each call sets a new code on the fixture, so a later AddToGrade joins the latest grade.
        f.Grade = "G" + Guid.NewGuid().ToString("N")[..6];
        return AddToGrade(f, f.TestTypeId, description);
    }

    /// <summary>A stored row of the fixture's grade for this test type.</summary>
    public static int AddToGrade(Fixture f, int testTypeId, string description = "") =>
        Id("INSERT INTO tbGradeMaster (SpecID, TestTypeID, GradeCode, GradeDescription) VALUES (@s, @t, @g, @d); SELECT LAST_INSERT_ID()",
            ("@s", f.SpecId), ("@t", testTypeId), ("@g", f.Grade), ("@d", description));
}

public class Fixture
{
    /// <summary>
    /// NewSpecification fills these; Grade stays null until AddGrade.
    /// </summary>
    public string Spec, Category, TestType, Grade;
    public int SpecId, CategoryId, TestTypeId;
    public List<int> ParaIds = new();
}

/// <summary>A browser's part: keeps the cookies and the last page, and posts the form back as a browser does.</summary>
public class Browser
{
    private readonly HttpClient http;
    public string Html { get; private set; }
    public Uri Address { get; private set; }

    public Browser()
    {
        Site.EnsureStarted();
        // The cookie container keeps the session between requests, and BaseAddress lets paths be
        // relative to the site.
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site.Url) };
    }

    public static Browser SignedIn()
    {
        var browser = new Browser();
        browser.Get("frmLogin.aspx");
        // The login accepts user id 7, the UserID that the audit counts look for.
        browser.Click("btnLogin", f => f["txtUserId"] = "7");
        Assert.EndsWith("/MasterForms/frmRVDetails.aspx", browser.Address.AbsolutePath);
        return browser;
    }

    public void Get(string path) => Load(http.GetAsync(path).Result);

    /// <summary>A postback as __doPostBack(target, argument) makes it; edit changes the form's fields first.
    /// With a panel, the partial postback that the ScriptManager makes from that UpdatePanel: only the answer's panels are redrawn.</summary>
    public void PostBack(string target, Action<Dictionary<string, string>> edit = null, string argument = "", string panel = null)
    {
        var fields = Fields();
        fields["__EVENTTARGET"] = target;
        fields["__EVENTARGUMENT"] = argument;
        if (panel != null)
        {
            // ScriptManager1 names the panel and the control that posts; __ASYNCPOST marks the
            // postback as partial.
            fields["ScriptManager1"] = panel + "|" + target;
            fields["__ASYNCPOST"] = "true";
        }
        // edit runs after the defaults, so it can override or remove any field.
        edit?.Invoke(fields);
        Submit(fields, panel != null);
    }

    /// <summary>A click on the link with this text in this HTML (a grid's row).</summary>
    public void Follow(string html, string text, Action<Dictionary<string, string>> edit = null, string panel = null)
    {
        // The quotes in the href come HTML-encoded as &#39;. Target and argument stop at the first
        // '&', so a link whose target holds an encoded character does not match.
        var link = Regex.Match(html, "href=\"javascript:__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\">" + Regex.Escape(text) + "</a>");
        Assert.True(link.Success, text + " is not a link in " + html);
        PostBack(link.Groups[1].Value, edit, link.Groups[2].Value, panel);
    }

    /// <summary>A click on a submit button.</summary>
    public void Click(string button, Action<Dictionary<string, string>> edit = null)
    {
        var fields = Fields();
        // Only the clicked button is sent with its value, since Fields leaves all buttons out.
        fields[button] = Attr(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>").Value, "value");
        edit?.Invoke(fields);
        Submit(fields);
    }

    /// <summary>Checks or clears a box and posts back as its AutoPostBack does.</summary>
    public void Check(string name, bool on = true) =>
        PostBack(name, f => { if (on) f[name] = "on"; else f.Remove(name); });

    private void Submit(Dictionary<string, string> fields, bool partial = false)
    {
        // The action attribute is HTML-encoded, and it is resolved against the current page's
        // address.
        var action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action"));
        var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Address, action)) { Content = new FormUrlEncodedContent(fields) };
        if (partial)
            request.Headers.Add("X-MicrosoftAjax", "Delta=true");
        var response = http.SendAsync(request).Result;
        if (partial)
            LoadDelta(response);
        else
            Load(response);
    }

    /// <summary>A partial postback's answer, a list of length|type|id|content| entries: redraws its UpdatePanels and sets its hidden fields.</summary>
    private void LoadDelta(HttpResponseMessage response)
    {
        var delta = response.Content.ReadAsStringAsync().Result;
        // An "|error|" entry is how a failed partial postback answers.
        Assert.True(response.IsSuccessStatusCode && !delta.Contains("|error|"), delta);
        for (var at = 0; at < delta.Length;)
        {
            var entry = delta[at..].Split('|', 4);
            var content = entry[3][..int.Parse(entry[0])];
            // The content may hold '|', so the split keeps the rest whole and the given length
            // cuts it. "5|hiddenField|__VIEWSTATE|abcde|" moves on by 1 + 11 + 11 + 5 + 4 = 32.
            at += entry[0].Length + entry[1].Length + entry[2].Length + content.Length + 4;
            if (entry[1] == "updatePanel")
                Redraw(entry[2], content);
            else if (entry[1] == "hiddenField")
                Html = Regex.Replace(Html, "(<input[^>]*id=\"" + entry[2] + "\"[^>]*value=\")[^\"]*", m => m.Groups[1].Value + WebUtility.HtmlEncode(content));
        }
    }

    /// <summary>Puts new content into the element with this id, as the ScriptManager redraws an UpdatePanel.</summary>
    private void Redraw(string id, string content)
    {
        // The search starts at the '<' of the tag that carries the id.
        var open = Html.LastIndexOf('<', Html.IndexOf("id=\"" + id + "\""));
        var tag = Regex.Match(Html[open..], "^<(\\w+)").Groups[1].Value;
        int from = Html.IndexOf('>', open) + 1, depth = 0;
        // Nested tags of the same name are counted. The first closing tag that takes the depth
        // below zero ends the element, and the element's own tags are kept.
        foreach (Match m in Regex.Matches(Html[from..], "<(/?)" + tag + "\\b"))
            if ((depth += m.Groups[1].Value == "" ? 1 : -1) < 0)
            {
                Html = Html[..from] + content + Html[(from + m.Index)..];
                return;
            }
    }

    private void Load(HttpResponseMessage response)
    {
        Html = response.Content.ReadAsStringAsync().Result;
        // The page's text without tags, cut to 2000 characters, is the failure message.
        var text = Regex.Replace(Regex.Replace(Html, "<style.*?</style>|<[^>]*>", " ", RegexOptions.Singleline), "\\s+", " ");
        // A page showing "Server Error" fails even with a success status.
        Assert.True(response.IsSuccessStatusCode && !Html.Contains("Server Error"), text[..Math.Min(text.Length, 2000)]);
        // After redirects, this is the address the answer came from.
        Address = response.RequestMessage.RequestUri;
    }

    /// <summary>What the browser sends: enabled fields, checked boxes, selected options; no buttons.</summary>
    private Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input\\b[^>]*>"))
        {
            var tag = input.Value;
            var name = Attr(tag, "name");
            var type = Attr(tag, "type") ?? "text";
            // Like a browser, this sends nothing for disabled fields or buttons.
            if (name == null || tag.Contains("disabled=") || type is "submit" or "button" or "image")
                continue;
            if (type is "checkbox" or "radio" && !tag.Contains("checked="))
                continue;
            // A checked box without a value posts "on", as browsers send it.
            fields[name] = Attr(tag, "value") ?? (type is "checkbox" or "radio" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, "<select\\b[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var options = Regex.Matches(select.Groups[1].Value, "<option\\b[^>]*>").Select(o => o.Value).ToList();
            // With no selected option, the first one is sent, as in a browser.
            var chosen = options.FirstOrDefault(o => o.Contains("selected=")) ?? options.FirstOrDefault();
            // Only the opening select tag is searched for disabled.
            if (chosen != null && !select.Value.Substring(0, select.Value.IndexOf('>')).Contains("disabled="))
                fields[Attr(select.Value, "name")] = Attr(chosen, "value");
        }
        return fields;
    }

    private static string Attr(string tag, string name)
    {
        // The leading whitespace keeps "value" from matching "data-value". Only double-quoted
        // values are found.
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary>The HTML of the element with this id, to the end of its table (grids) or tag.</summary>
    public string Element(string id)
    {
        var start = Html.IndexOf("id=\"" + id + "\"");
        if (start < 0)
            return null;
        start = Html.LastIndexOf('<', start);
        // A table runs to its first closing tag, so a nested table cuts it short. Any other
        // element runs only to the end of its opening tag.
        var end = string.CompareOrdinal(Html, start, "<table", 0, 6) == 0 ? Html.IndexOf("</table>", start) : Html.IndexOf('>', start);
        return Html[start..end];
    }

    /// <summary>The rows of a grid, as their HTML.</summary>
    public List<string> Rows(string grid) =>
        (Element(grid) ?? "").Split("<tr").Skip(2).ToList();

    /// <summary>The row of a grid that shows this text.</summary>
    public string Row(string grid, string text) => Rows(grid).Single(r => r.Contains(">" + text + "<"));

    /// <summary>The name of the field in this HTML whose name ends with $id.</summary>
    public static string Name(string html, string id) =>
        WebUtility.HtmlDecode(Regex.Match(html, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value);

    /// <summary>The texts of a row's cells.</summary>
    public static List<string> Cells(string row) =>
        Regex.Matches(row, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline)
            .Select(m => WebUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]*>", "")).Trim()).ToList();

    public static bool IsChecked(string html, string id) =>
        Regex.IsMatch(html, "<input[^>]*name=\"[^\"]*\\$" + id + "\"[^>]*checked=");

    public List<string> Alerts() =>
        Regex.Matches(Html, "alert\\('((?:[^'\\\\]|\\\\.)*)'\\)").Select(m => m.Groups[1].Value.Replace("\\'", "'").Trim()).ToList();

    public string Value(string id) => Attr(Element(id) ?? "", "value");

    public List<string> Options(string select) =>
        Regex.Matches(Regex.Match(Html, "<select[^>]*id=\"" + select + "\".*?</select>", RegexOptions.Singleline).Value, ">([^<]*)</option>")
            .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
}
