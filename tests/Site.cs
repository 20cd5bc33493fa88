using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

namespace MenuHTML.Tests;

/// <summary>
/// A visitor of the running site (MENUHTML_URL, default http://127.0.0.1:8080) that posts Web
/// Forms back as a browser does; its database is MENUHTML_DB.
/// </summary>
public class Site
{
    public const string Root = "9774816e-46df-4506-91a3-8986d7bfd497";
    static readonly string BaseUrl = Environment.GetEnvironmentVariable("MENUHTML_URL") ?? "http://127.0.0.1:8080";
    static readonly string Db = Environment.GetEnvironmentVariable("MENUHTML_DB") ?? "../out/test-site/App_Data/site.db";

    readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
    {
        BaseAddress = new Uri(BaseUrl)
    };

    public static string Admin(int mid, string item = null) =>
        "/MenuHTML/Admin/MenuEdit.aspx?pageid=1&mid=" + mid + (item == null ? "" : "&itemid=" + item);

    public static string ModulePage(int mid) => "/Default.aspx?pageid=1&mid=" + mid;

    public Task<HttpResponseMessage> Send(string path) => client.GetAsync(path);

    public async Task<string> Get(string path)
    {
        var response = await client.GetAsync(path);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Posts page back to path with what a browser sends of it: hidden and text fields, checked
    /// boxes and selected options. A field's key is a control's ID (the name ending in "$ID") or a
    /// full name after "@", followed by ".click" for an image button; a null value leaves it out.
    /// </summary>
    public async Task<HttpResponseMessage> Post(string path, string page, Dictionary<string, string> fields, byte[] file = null, string fileName = null)
    {
        var values = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(page, "<input [^>]*>"))
        {
            string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
            if (name != null && (type is "hidden" or "text" || type == "checkbox" && input.Value.Contains("checked=")))
                values[name] = Attribute(input.Value, "value") ?? "on";
        }
        foreach (Match select in Regex.Matches(page, "<select [^>]*name=\"([^\"]*)\"[^>]*>([\\s\\S]*?)</select>"))
        {
            Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success && !select.Value.Contains("size="))
                option = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"");
            if (option.Success)
                values[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        foreach (var (key, value) in fields)
        {
            if (key.EndsWith(".click"))
            {
                string name = key.StartsWith('@') ? key[1..^6] : Name(page, key[..^6]);
                values[name + ".x"] = values[name + ".y"] = "1";
            }
            else
                values[key.StartsWith('@') ? key[1..] : Name(page, key)] = value;
        }
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in values)
            if (value != null)
                form.Add(new StringContent(value), name);
        if (file != null)
            form.Add(new ByteArrayContent(file), Name(page, "fuImageUrl"), fileName);
        return await client.PostAsync(path, form);
    }

    /// <summary>Posts and expects a redirect, whose target it returns.</summary>
    public async Task<string> PostRedirect(string path, string page, Dictionary<string, string> fields, byte[] file = null, string fileName = null)
    {
        var response = await Post(path, page, fields, file, fileName);
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        return response.Headers.Location.OriginalString;
    }

    static string Attribute(string tag, string name) =>
        Regex.Match(tag, " " + name + "=\"([^\"]*)\"") is { Success: true } m ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;

    public static string Name(string page, string id) =>
        Regex.Match(page, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"").Groups[1].Value is { Length: > 0 } name
            ? name : throw new Xunit.Sdk.XunitException("no control " + id);

    /// <summary>The full name of control id in the admin grid's row of the entry named entry.</summary>
    public static string RowButton(string page, string entry, string id) =>
        Regex.Match(page, "<td>" + Regex.Escape(WebUtility.HtmlEncode(entry)) + "</td>[\\s\\S]*?name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;

    public async Task SignIn()
    {
        string page = await Get("/Login.aspx");
        await PostRedirect("/Login.aspx", page, new() { ["txtUser"] = "admin", ["txtPassword"] = "admin", ["btnSignIn"] = "Sign in" });
    }

    /// <summary>Adds an entry through the admin page's form.</summary>
    public async Task AddEntry(int mid, string name, string link, int order, string target = "_self",
        bool hide = false, string parent = null)
    {
        string page = await Get(Admin(mid));
        var fields = new Dictionary<string, string>
        {
            ["txtName"] = name, ["txtLink"] = link, ["txtOrder"] = order.ToString(), ["ddlTarget"] = target, ["btnSave"] = "Save"
        };
        if (hide) fields["chkHide"] = "on";
        if (parent != null) fields["lbCategoryParent"] = parent;
        Assert.Equal(Admin(mid), await PostRedirect(Admin(mid), page, fields));
    }

    /// <summary>Runs sql on the site's database with sqlite3 and returns what it prints.</summary>
    public static string Sql(string sql)
    {
        var process = Process.Start(new ProcessStartInfo("sqlite3", new[] { Db, sql }) { RedirectStandardOutput = true });
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output.Trim();
    }

    /// <summary>Writes an entry straight into the database.</summary>
    public static void Entry(string guid, int mid, string name, string link, string parent, int order) =>
        Sql($"INSERT INTO tbl_MenuHTML VALUES ('{guid}', {mid}, '{name}', '{link}', '_self', '{parent}', {order}, '', 0, '2026-01-01')");

    public static string GuidOf(int mid, string name) =>
        Sql($"SELECT Guid FROM tbl_MenuHTML WHERE ModuleID = {mid} AND Name = '{name}'");
}
