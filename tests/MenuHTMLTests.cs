/*
 * Tests the menu module end to end over HTTP, against the running site's pages and its SQLite
 * data. Each test uses module ids of its own, so their rows in tbl_MenuHTML and mp_ModuleSettings
 * don't meet. Setup goes either through the admin page as a signed-in editor (AddEntry) or
 * straight into the tables with Site.Sql and Site.Entry. Checks read the rendered HTML or query
 * the tables, whose results are compared as text joined by '|'.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace MenuHTML.Tests;

/// <summary>
/// The module's jobs, driven through the running site's pages. Each test uses modules of its own.
/// </summary>
public class MenuHTMLTests
{
    /// <summary>
    /// Values are spliced into the SQL text unescaped and fill the columns by position (module,
    /// name, value), so a value with a single quote breaks the statement.
    /// </summary>
    static void Settings(int mid, params (string Name, string Value)[] settings)
    {
        foreach (var (name, value) in settings)
            Site.Sql($"INSERT OR REPLACE INTO mp_ModuleSettings VALUES ({mid}, '{name}', '{value}')");
    }

    /// <summary>
    /// Signing in is what lets the session edit, because the page and module edit checks accept any
    /// signed-in request.
    /// </summary>
    static async Task<Site> Editor()
    {
        var site = new Site();
        await site.SignIn();
        return site;
    }

    /// <summary>
    /// The entries are added out of SortOrder, so the asserted order, First then Second, comes from
    /// SortOrder. The link's '&amp;' and the name's '&amp;' and quotes must come out HTML-encoded,
    /// the entry added without a target renders target='_self', and item classes count from 0.
    /// Newlines are removed so that '.*' can span lines.
    /// </summary>
    [Fact]
    public async Task FlatMenu_ListsEntriesInOrder_Encoded_WithArtisteerTextsAndCssClass()
    {
        Settings(10, ("HeaderTextSetting", "Top text"), ("FooterTextSetting", "Bottom text"), ("CustomCssClassSetting", "mymenu"));
        var editor = await Editor();
        await editor.AddEntry(10, "Second", "/second", 2);
        await editor.AddEntry(10, "First & \"Co\"", "/first?a=1&b=2", 1, "_blank");

        string html = await new Site().Get(Site.ModulePage(10));

        Assert.Contains("class=\"menuhtml-module mymenu\"", html);
        Assert.Matches("Top text.*<div class='art-nav'><div class='l'></div><div class='r'></div><ul id='10' class='art-menu'>"
            + "<li class='item0'><a href='/first\\?a=1&amp;b=2' target='_blank' >.*First &amp; &quot;Co&quot;.*</li>"
            + "<li class='item1'><a href='/second' target='_self' >.*Second.*</li></ul></div>.*Bottom text", html.Replace("\n", ""));
    }

    /// <summary>
    /// With UseArtisteerSetting false, the list has class 'menuhtml' and no art-nav wrapper. The
    /// postback checks that the list is still rendered when the form is posted back, not only on
    /// first load.
    /// </summary>
    [Fact]
    public async Task FlatMenu_WithoutArtisteer_IsAPlainList()
    {
        Settings(11, ("UseArtisteerSetting", "false"));
        await (await Editor()).AddEntry(11, "Only", "/only", 1);

        var visitor = new Site();
        string html = await visitor.Get(Site.ModulePage(11));

        Assert.Contains("<ul id='11' class='menuhtml'><li class='item0'><a href='/only' target='_self' >", html);
        Assert.DoesNotContain("art-nav", html);
        var postBack = await visitor.Post(Site.ModulePage(11), html, new());
        Assert.Contains("<li class='item0'><a href='/only'", await postBack.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Rows are inserted directly with fixed Guids: RootA &gt; Child &gt; Leaf, plus RootB. Child's
    /// link is the page requested, so Child and its root RootA carry class='current' and RootB does
    /// not; the link's '&amp;' shows as &amp;amp; in the href. Root items alternate 'event' and
    /// 'odd' by position.
    /// </summary>
    [Fact]
    public async Task CategoryMenu_ShowsThreeLevels_AndMarksTheCurrentPagesRoot()
    {
        Settings(20, ("UseMenuContextSetting", "true"));
        string link = Site.ModulePage(20);
        Site.Entry("a0000000-0000-0000-0000-000000000020", 20, "RootA", "/ra", Site.Root, 1);
        Site.Entry("a0000000-0000-0000-0000-000000000021", 20, "RootB", "/rb", Site.Root, 2);
        Site.Entry("b0000000-0000-0000-0000-000000000020", 20, "Child", link, "a0000000-0000-0000-0000-000000000020", 1);
        Site.Entry("c0000000-0000-0000-0000-000000000020", 20, "Leaf", "/leaf", "b0000000-0000-0000-0000-000000000020", 1);

        string html = await new Site().Get(link);

        Assert.Contains("<li class='event menu-item'><a href='/ra'  class='current'>", html);
        Assert.Matches("RootA</span>.*<ul class='sub-menu sub-menu-level2 clearfix'><li><a class='clearfix' href='"
            + Regex.Escape(link.Replace("&", "&amp;")) + "'  class='current'>.*Child</span>.*<ul class='sub-menu2'><li>.*Leaf</span>.*"
            + "<li class='odd menu-item'><a href='/rb' >.*RootB</span><span class='r'></span></a></li>", html);
        Assert.DoesNotContain("divmenuhtml", html);
    }

    /// <summary>
    /// One page is linked from a level-two entry and one from a level-three entry. Each page marks
    /// only the matching entry and its ancestors, so on the second page First, a sibling of Second,
    /// is not marked.
    /// </summary>
    [Fact]
    public async Task CategoryMenu_MarksOnlyTheCurrentEntryAndItsAncestors()
    {
        Settings(21, ("UseMenuContextSetting", "true"));
        string root = "a0000000-0000-0000-0000-000000000022", second = "b0000000-0000-0000-0000-000000000022";
        Site.Entry(root, 21, "Root", "/root", Site.Root, 1);
        Site.Entry("b0000000-0000-0000-0000-000000000021", 21, "First", "/Default.aspx?pageid=1&mid=21", root, 1);
        Site.Entry(second, 21, "Second", "/second", root, 2);
        Site.Entry("c0000000-0000-0000-0000-000000000021", 21, "Leaf1", "/Default.aspx?pageid=2&mid=21", second, 1);
        Site.Entry("c0000000-0000-0000-0000-000000000022", 21, "Leaf2", "/leaf2", second, 2);

        string levelTwo = await new Site().Get("/Default.aspx?pageid=1&mid=21");
        string levelThree = await new Site().Get("/Default.aspx?pageid=2&mid=21");

        Assert.Equal(new[] { "Root", "First" }, Current(levelTwo));
        Assert.Equal(new[] { "Root", "Second", "Leaf1" }, Current(levelThree));
    }

    /// <summary>The names of the category menu's entries marked current.</summary>
    static string[] Current(string html) =>
        Regex.Matches(html, "class='current'><span class='l'></span><span [^>]*>([^<]*)<").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// The anonymous request comes first, with a fresh Site, then the signed-in one. The link
    /// carries the page and module ids, with '&amp;' encoded.
    /// </summary>
    [Fact]
    public async Task EditLink_IsShownToEditorsOnly()
    {
        Assert.DoesNotContain("ModuleEditLink", await new Site().Get(Site.ModulePage(30)));

        string html = await (await Editor()).Get(Site.ModulePage(30));

        Assert.Contains("<a href=\"/MenuHTML/Admin/MenuEdit.aspx?pageid=1&amp;mid=30\" class=\"ModuleEditLink\">Edit</a>", html);
    }

    /// <summary>
    /// The test expects the raw 302 rather than the page it leads to, with a site-relative
    /// Location.
    /// </summary>
    [Fact]
    public async Task AdminPage_RedirectsAnonymousVisitorsToAccessDenied()
    {
        var response = await new Site().Send(Site.Admin(31));

        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/AccessDenied.aspx", response.Headers.Location.OriginalString);
    }

    /// <summary>
    /// Eleven entries show that the grid pages at ten: E11 appears only after a postback that sends
    /// the grid's id as __EVENTTARGET and Page$2 as the argument. The id is scraped from the page's
    /// __doPostBack call, whose quotes are HTML-encoded as &amp;#39;. A row's edit button redirects
    /// to that entry's admin URL, and its delete button removes only that row, leaving 10.
    /// </summary>
    [Fact]
    public async Task Grid_ListsEntries_PagesPastTen_EditsAndDeletesFromARow()
    {
        var editor = await Editor();
        for (int i = 1; i <= 11; i++)
            await editor.AddEntry(40, "E" + i.ToString("00"), "/e" + i, i);

        string page = await editor.Get(Site.Admin(40));
        Assert.Contains("<td>E10</td><td>10</td>", page);
        Assert.DoesNotContain("<td>E11</td>", page);

        var paged = await editor.Post(Site.Admin(40), page, new() { ["@__EVENTTARGET"] = Regex.Match(page, "__doPostBack\\(&#39;([^&]*gvItems)&#39;").Groups[1].Value, ["@__EVENTARGUMENT"] = "Page$2" });
        Assert.Contains("<td>E11</td><td>11</td>", await paged.Content.ReadAsStringAsync());

        Assert.Equal(Site.Admin(40, Site.GuidOf(40, "E01")),
            await editor.PostRedirect(Site.Admin(40), page, new() { ["@" + Site.RowButton(page, "E01", "ibtnEditItem") + ".click"] = "" }));
        await editor.PostRedirect(Site.Admin(40), page, new() { ["@" + Site.RowButton(page, "E02", "ibtnDelete") + ".click"] = "" });
        Assert.Equal("", Site.GuidOf(40, "E02"));
        Assert.Equal("10", Site.Sql("SELECT COUNT(*) FROM tbl_MenuHTML WHERE ModuleID = 40"));
    }

    /// <summary>
    /// An entry added with no parent stores Site.Root as ParentGuid, an empty ImageUrl and
    /// HideUnauthenticate 0.
    /// </summary>
    [Fact]
    public async Task AddEntry_StoresTheFormsValues()
    {
        await (await Editor()).AddEntry(50, "New", "/new", 7, "_blank");

        Assert.Equal($"50|New|/new|_blank|{Site.Root}|7||0",
            Site.Sql("SELECT ModuleID, Name, Link, Target, ParentGuid, SortOrder, ImageUrl, HideUnauthenticate FROM tbl_MenuHTML WHERE ModuleID = 50"));
    }

    /// <summary>
    /// The edit page comes back filled from the row, with the target list selecting the stored
    /// value. Posting the changed fields saves them to the same row.
    /// </summary>
    [Fact]
    public async Task EditEntry_OpensFilled_AndSavesTheChanges()
    {
        var editor = await Editor();
        await editor.AddEntry(60, "Old", "/old", 3, "_blank");
        string url = Site.Admin(60, Site.GuidOf(60, "Old"));

        string page = await editor.Get(url);
        Assert.Contains("value=\"Old\"", page);
        Assert.Contains("value=\"/old\"", page);
        Assert.Contains("value=\"3\"", page);
        Assert.Contains("selected=\"selected\" value=\"_blank\"", page);

        await editor.PostRedirect(url, page, new() { ["txtName"] = "Renamed", ["txtLink"] = "/renamed", ["txtOrder"] = "4", ["ddlTarget"] = "_self", ["btnSave"] = "Save" });
        Assert.Equal("Renamed|/renamed|_self|4", Site.Sql("SELECT Name, Link, Target, SortOrder FROM tbl_MenuHTML WHERE ModuleID = 60"));
    }

    /// <summary>
    /// The delete button carries a browser confirm. Posting it redirects to the admin page without
    /// a Guid and removes only the edited row.
    /// </summary>
    [Fact]
    public async Task DeleteButton_DeletesTheEntryBeingEdited()
    {
        var editor = await Editor();
        await editor.AddEntry(70, "Gone", "/gone", 1);
        await editor.AddEntry(70, "Kept", "/kept", 2);
        string url = Site.Admin(70, Site.GuidOf(70, "Gone"));
        string page = await editor.Get(url);
        Assert.Contains("confirm(", page);

        Assert.Equal(Site.Admin(70), await editor.PostRedirect(url, page, new() { ["btnDelete"] = "Delete" }));
        Assert.Equal("Kept", Site.Sql("SELECT Name FROM tbl_MenuHTML WHERE ModuleID = 70"));
    }

    /// <summary>
    /// Deleting module 80's content clears all of its entries, while module 81's entry stays.
    /// </summary>
    [Fact]
    public async Task DeletingAModulesContent_RemovesItsEntriesOnly()
    {
        var editor = await Editor();
        await editor.AddEntry(80, "Gone", "/gone", 1);
        await editor.AddEntry(81, "Other", "/other", 1);
        string page = await editor.Get("/DeleteContent.aspx?mid=80");

        await editor.Post("/DeleteContent.aspx?mid=80", page, new() { ["btnDelete"] = "Delete" });

        Assert.Equal("0", Site.Sql("SELECT COUNT(*) FROM tbl_MenuHTML WHERE ModuleID = 80"));
        Assert.Equal("1", Site.Sql("SELECT COUNT(*) FROM tbl_MenuHTML WHERE ModuleID = 81"));
    }

    /// <summary>
    /// The hidden entry is left out of the output, not just hidden, so Public C renders as item1.
    /// Signed in, Members takes item1 instead.
    /// </summary>
    [Fact]
    public async Task HiddenEntry_IsLeftOutForAnonymousVisitors_AndShownWhenSignedIn()
    {
        var editor = await Editor();
        await editor.AddEntry(90, "Public A", "/a", 1);
        await editor.AddEntry(90, "Members", "/members", 2, hide: true);
        await editor.AddEntry(90, "Public C", "/c", 3);

        string anonymous = await new Site().Get(Site.ModulePage(90));
        Assert.DoesNotContain("Members", anonymous);
        Assert.Contains("<li class='item1'><a href='/c'", anonymous);
        Assert.Contains("<li class='item1'><a href='/members'", await editor.Get(Site.ModulePage(90)));
    }

    /// <summary>
    /// The entries are added out of order. The picker lists the tree depth first by SortOrder after
    /// a prompt option, indenting each level by '---' and showing SortOrder in parentheses. The
    /// selected option drives both the edit button, which redirects to that entry, and
    /// mainContent$ibtnDelete, which removes it.
    /// </summary>
    [Fact]
    public async Task ParentPicker_ListsTheTree_AndEditsOrDeletesTheSelectedEntry()
    {
        Settings(100, ("UseMenuContextSetting", "true"));
        var editor = await Editor();
        await editor.AddEntry(100, "RootB", "/rb", 2);
        await editor.AddEntry(100, "RootA", "/ra", 1);
        await editor.AddEntry(100, "Child", "/child", 1, parent: Site.GuidOf(100, "RootA"));
        await editor.AddEntry(100, "Leaf", "/leaf", 1, parent: Site.GuidOf(100, "Child"));

        string page = await editor.Get(Site.Admin(100));
        Assert.Equal(new[] { "Click To Choose a Parent Category", "RootA (1)", "---Child (1)", "------Leaf (1)", "RootB (2)" }, Options(page));

        Assert.Equal(Site.Admin(100, Site.GuidOf(100, "Child")),
            await editor.PostRedirect(Site.Admin(100), page, new() { ["lbCategoryParent"] = Site.GuidOf(100, "Child"), ["ibtnEdit.click"] = "" }));
        await editor.PostRedirect(Site.Admin(100), page, new() { ["lbCategoryParent"] = Site.GuidOf(100, "Leaf"), ["mainContent$ibtnDelete.click"] = "" });
        Assert.Equal("", Site.GuidOf(100, "Leaf"));
    }

    /// <summary>
    /// Takes the markup between the select whose name ends in $lbCategoryParent and its
    /// &lt;/select&gt;, and returns each option's text. A page without that select throws
    /// IndexOutOfRangeException at [1].
    /// </summary>
    static string[] Options(string page) =>
        Regex.Matches(page.Split("$lbCategoryParent\"")[1].Split("</select>")[0], "<option[^>]*>([^<]*)</option>").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// The form posts only a new name, yet ParentGuid must stay Root's Guid. The picker on Child's
    /// own page offers Root but not Child itself.
    /// </summary>
    [Fact]
    public async Task EditEntry_KeepsItsParent()
    {
        Settings(101, ("UseMenuContextSetting", "true"));
        var editor = await Editor();
        await editor.AddEntry(101, "Root", "/root", 1);
        string root = Site.GuidOf(101, "Root");
        await editor.AddEntry(101, "Child", "/child", 1, parent: root);
        string url = Site.Admin(101, Site.GuidOf(101, "Child"));
        string page = await editor.Get(url);

        Assert.Equal(new[] { "Click To Choose a Parent Category", "Root (1)" }, Options(page));
        await editor.PostRedirect(url, page, new() { ["txtName"] = "Renamed", ["btnSave"] = "Save" });
        Assert.Equal(root, Site.Sql("SELECT ParentGuid FROM tbl_MenuHTML WHERE Name = 'Renamed'"));
    }

    /// <summary>A 64 x 48 PNG.</summary>
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAEAAAAAwCAIAAAAuKetIAAAAQ0lEQVR42u3PQQkAAAgEsEty/aMYywp+hcEKLNO+FgEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQGBqwWJJzC16JUmhQAAAABJRU5ErkJggg==");

    /// <summary>
    /// This is the least an add form needs. The link is '/' plus the name, so 'Pictured' gives
    /// '/Pictured', which the image test expects in the menu.
    /// </summary>
    static Dictionary<string, string> NewEntry(string name) =>
        new() { ["txtName"] = name, ["txtLink"] = "/" + name, ["txtOrder"] = "1", ["btnSave"] = "Save" };

    /// <summary>
    /// The upload is the 64 x 48 Png, stored under 32 uppercase hex digits plus .png. The main file
    /// comes back 32 wide and the '_t' file 64 wide, and the flat menu shows the main file as an
    /// img before the link. Deleting the image clears ImageUrl but keeps ParentGuid, and the file
    /// then gives 404.
    /// </summary>
    [Fact]
    public async Task Image_IsStoredInTwoSizes_ShownAsIcon_AndRemovedByItsDeleteButton()
    {
        Settings(110, ("UseIconSetting", "true"), ("UseMenuContextSetting", "false"));
        var editor = await Editor();
        await editor.PostRedirect(Site.Admin(110), await editor.Get(Site.Admin(110)), NewEntry("Pictured"), Png, "icon.png");

        string image = Site.Sql("SELECT ImageUrl FROM tbl_MenuHTML WHERE ModuleID = 110"), folder = "/Data/MenuHTMLImages/";
        Assert.Matches("^[0-9A-F]{32}\\.png$", image);
        Assert.Equal(32, await PngWidth(editor, folder + image));
        Assert.Equal(64, await PngWidth(editor, folder + image.Replace(".png", "_t.png")));
        Assert.Contains($"<li class='item0'><img src='{folder}{image}' alt='' /><a href='/Pictured'", await new Site().Get(Site.ModulePage(110)));

        string url = Site.Admin(110, Site.GuidOf(110, "Pictured"));
        string page = await editor.Get(url);
        Assert.Contains($"src=\"../..{folder}{image}\"", page);
        await editor.Post(url, page, new() { ["btnDeleteImg.click"] = "" });

        Assert.Equal($"|{Site.Root}", Site.Sql("SELECT ImageUrl, ParentGuid FROM tbl_MenuHTML WHERE ModuleID = 110"));
        Assert.Equal(HttpStatusCode.NotFound, (await editor.Send(folder + image)).StatusCode);
    }

    /// <summary>
    /// A PNG's width is the big-endian int at byte 16: 8 signature bytes come first, then the IHDR
    /// chunk's 4-byte length and 4-byte type, then the width.
    /// </summary>
    static async Task<int> PngWidth(Site site, string path)
    {
        var response = await site.Send(path);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian((await response.Content.ReadAsByteArrayAsync()).AsSpan(16));
    }

    /// <summary>
    /// Each bad upload is posted from a freshly loaded page. A .txt name is refused for its
    /// extension and 600 KB of zeros named .png for its size, and neither saves a row.
    /// </summary>
    [Fact]
    public async Task Image_WithAWrongExtensionOrTooLarge_IsRefusedWithItsMessage_AndNothingIsSaved()
    {
        var editor = await Editor();
        var wrong = await editor.Post(Site.Admin(111), await editor.Get(Site.Admin(111)), NewEntry("Notes"), Png, "notes.txt");
        Assert.Contains("Invalid file extension.", await wrong.Content.ReadAsStringAsync());

        var large = await editor.Post(Site.Admin(111), await editor.Get(Site.Admin(111)), NewEntry("Large"), new byte[600 * 1024], "large.png");
        Assert.Contains("The file is too large.", await large.Content.ReadAsStringAsync());
        Assert.Equal("0", Site.Sql("SELECT COUNT(*) FROM tbl_MenuHTML WHERE ModuleID = 111"));
    }
}
