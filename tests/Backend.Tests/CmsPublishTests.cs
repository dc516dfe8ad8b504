/*
 * Tests the publish flow against a next server that is this same program, reached through
 * CmsFactory, whose outgoing calls are recorded in factory.Calls. Helpers create a page, sign in
 * and add a package, and clear the recorded calls so each test sees only what its own action sent.
 * Tests then drive the publish endpoints for packages, direct item sends, rights checks and pulls
 * from the previous server. Because every receiver answer that reaches the T-SQL step carries
 * SQLite's error, the last test checks the wire models' generated SQL directly.
 */
using Dashboard.Backend.BLL.DTO.Request.Publish.PContainer;
using Dashboard.Backend.BLL.DTO.Response.Page;
using Dashboard.Backend.DAL.Entity;
using Entities.Dtos;
using Entities.Dtos.PFile;
using Entities.Dtos.PMenu;
using Entities.Dtos.PPage;
using Entities.Dtos.PPcom;
using Entities.Dtos.PSetting;
using Newtonsoft.Json.Linq;
using FileRow = Dashboard.Backend.DAL.Entity.File;

namespace Backend.Tests;

/// <summary>
/// Publishing to the next server, which here is this same program (see CmsFactory). The receiving
/// side runs the given T-SQL through IPublishService.Command, which SQLite cannot run: a
/// receiver that gets as far as running it answers SQLite's error, and the SQL itself is checked by the last tests.
/// </summary>
public class CmsPublishTests(CmsFactory factory) : IClassFixture<CmsFactory>
{
    /// <summary>How SQLite answers the given T-SQL (SET IDENTITY_INSERT, N'' literals): a syntax error.</summary>
    const string SqliteCannotRunTSql = "SQLite Error 1: 'near ";

    /// <summary>
    /// Delegates to CmsFactory.Send and returns the parsed JSON reply; body is null for calls that
    /// send no payload.
    /// </summary>
    static Task<JToken> Send(HttpClient client, string url, object body = null) => CmsFactory.Send(client, url, body);

    /// <summary>
    /// Adds a fresh PageType on every call, so each page has its own type row, and returns the id
    /// that factory.Add hands back; the slug is the lower-cased title, e.g. "Home" becomes "home".
    /// </summary>
    int Page(string title, int? parent = null) => factory.Add(new Page
    {
        PAG_Title = title, PAG_Slug = title.ToLowerInvariant(), PAG_Status = 1, PAG_Lang = "tr", PAG_ParentID = parent,
        PAG_TypeID = factory.Add(new PageType { PGT_Name = "Basic", PGT_Status = 1 })
    });

    /// <summary>
    /// Signs in as the publisher and adds a type 1 (page) package for a new page, using the title
    /// as the note. It then clears Calls so a test's assertions see only the requests its own
    /// action makes.
    /// </summary>
    async Task<(HttpClient, int)> Package(string title)
    {
        var client = await factory.SignIn();
        var package = (int)(await Send(client, "/Publish/add", new { type = 1, id = Page(title), note = title }))["data"]!["pacK_ID"]!;
        factory.Calls.Clear();
        return (client, package);
    }

    /// <summary>
    /// Reads the success flag of getpackdetail; the tests take true as still pending, and after a
    /// rejection it is false.
    /// </summary>
    async Task<bool> Pending(HttpClient client, int package) => (bool)(await Send(client, $"/Publish/getpackdetail?packID={package}"))["success"]!;

    [Fact]
    public async Task A_user_without_the_publish_right_asking_to_publish_a_page_mails_the_admins()
    {
        // Points the mail settings at a free local port with SSL off, so the notification mail
        // reaches the SMTP process started below.
        var port = CmsFactory.FreePort();
        foreach (var (name, value) in new[] { ("smtp_server", "127.0.0.1"), ("smtp_port", $"{port}"), ("smtp_ssl", "0"), ("smtp_username", "cms@x.io"), ("smtp_password", "-") })
            factory.Add(new Setting { SET_Name = name, SET_Value = value });
        // Mail template whose placeholders are filled from the request: the asserted mail shows
        // {title} as "Home sayfa", {note} as "please" and {link} as the page_list URL.
        System.IO.File.WriteAllText($"{factory.Folder}/" + @"\page_publish\index.html", "{username} asks for {title}: {note} {link}");
        var page = Page("Home");
        var pcom = factory.Add(new PageComponent { PCOM_PageID = page, PCOM_ComponentID = factory.Add(new Component { COM_Name = "c", COM_TypeID = 1 }) });
        var container = factory.Add(new Container { CON_PageID = page });
        var editor = await factory.SignInEditor();

        // Starts an aiosmtpd server with unbuffered output (-u), so the received mail can be read
        // from standard output once the process is killed.
        using var smtp = CmsFactory.Start("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}", port);
        var reply = await Send(editor, $"/Publish/syncpage?id={page}&note=please");
        // Each of the editor's requests should be diverted to the admin notice instead of being
        // published.
        var others = new List<JToken> { await Send(editor, $"/Publish/syncpcom?id={pcom}"), await Send(editor, $"/Publish/synccontainer?id={container}") };
        // userCheck is the controller's own: a caller's userCheck=false is checked as well.
        foreach (var action in new[] { $"syncpage?id={page}", $"syncallpage?id={page}", $"syncpcom?id={pcom}", $"synccontainer?id={container}", $"SyncPageForPassivePcom?id={page}" })
            others.Add(await Send(editor, $"/Publish/{action}&userCheck=false"));
        // The process must be killed before ReadToEndAsync, because standard output only ends when
        // the server exits.
        smtp.Kill();
        var mail = await smtp.StandardOutput.ReadToEndAsync();

        // All seven replies, including those passing userCheck=false, carry the same notice in
        // "error".
        Assert.All(others.Append(reply), r => Assert.Equal("İçerik Adminlere bildirildi!", (string)r["error"]));
        Assert.Contains("From: cms@x.io", mail);
        Assert.Contains("To: admin@cms.local", mail);
        Assert.Contains("ed@x.io asks for Home sayfa: please http://cms.test/page_list/0", mail);
    }

    [Fact]
    public async Task A_package_is_added_listed_read_and_decided_only_by_a_publisher()
    {
        var (client, package) = await Package("Listed");

        // The listed entry is matched by id with Single, so a duplicate listing of the package
        // would fail the test.
        var listed = (await Send(client, "/Publish/list"))["data"]!["objects"]!.Single(p => (int)p["id"]! == package);
        Assert.Equal(("Listed", "admin@cms.local", 1), ((string)listed["note"], (string)listed["username"], (int)listed["type"]!));
        var detail = (await Send(client, $"/Publish/getpackdetail?packID={package}"))["data"]!["package"]!;
        // pacK_Object holds the packaged item as a JSON string, so it is parsed a second time to
        // reach the page title.
        Assert.Equal("Listed", (string)JObject.Parse((string)detail["pacK_Object"]!)["page"]!["PAG_Title"]);

        // Id 9999 has no page, so adding it fails before any rights check on the item.
        Assert.Equal("İçerik bulunamadı.", (string)(await Send(client, "/Publish/add", new { type = 1, id = 9999 }))["message"]);
        var editor = await factory.SignInEditor();
        Assert.Equal("Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz", (string)(await Send(editor, "/Publish/add", new { type = 1, id = 1 }))["message"]);
        // Detail, approve and status update are all refused to the editor with the same message.
        var refused = new[] { await Send(editor, $"/Publish/getpackdetail?packID={package}"), await Send(editor, "/Publish/approve", new { id = package, type = 0 }),
            await Send(editor, "/Publish/updatepackagestatus", new { packID = package }) };
        Assert.All(refused, r => Assert.Equal("Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz", (string)r["message"]));
        // None of the refused calls changed the package, so it is still pending.
        Assert.True(await Pending(client, package));
    }

    [Fact]
    public async Task Approving_posts_the_package_to_the_next_server_signed_in_without_a_captcha()
    {
        var (client, package) = await Package("Approved");

        var reply = await Send(client, "/Publish/approve", new { id = package, type = 1 });

        // The login to the next server sends only username, password and an empty dil, with no
        // captcha field.
        Assert.Contains(factory.Calls, c => c.Path == "/auth/login" && c.Body == """{"username":"admin@cms.local","password":"Admin123!","dil":""}""");
        var sync = factory.Calls.Single(c => c.Path == "/publish/syncpage");
        var body = JObject.Parse(sync.Body);
        // The bearer token is a JWT, whose base64 header always begins "ey".
        Assert.StartsWith("Bearer ey", sync.Auth);
        Assert.Equal((true, "Approved"), ((bool)body["isPublishPackage"]!, (string)body["page"]!["PAG_Title"]));
        // The receiver's failure is passed back to the caller inside data.error.
        Assert.StartsWith(SqliteCannotRunTSql, (string)reply["data"]!["error"]);
        // Since the receiver failed, the approval does not mark the package decided.
        Assert.True(await Pending(client, package));
    }

    [Fact]
    public async Task Rejecting_marks_the_package_refused_and_an_unknown_package_is_not_found()
    {
        var (client, package) = await Package("Rejected");

        // Type 0 means reject; it is answered locally without calling the next server.
        Assert.Equal("Paket red edildi.", (string)(await Send(client, "/Publish/approve", new { id = package, type = 0 }))["data"]!["data"]);
        // The status=-1 filter lists refused packages.
        Assert.Contains((await Send(client, "/Publish/list?status=-1"))["data"]!["objects"]!, p => (int)p["id"]! == package);
        Assert.False(await Pending(client, package));
        Assert.Equal("Paket bulunamadı!", (string)(await Send(client, "/Publish/approve", new { id = 9999, type = 1 }))["message"]);
        // Neither the rejection nor the unknown package made any request to the next server.
        Assert.Empty(factory.Calls);
    }

    [Fact]
    public async Task Withdrawing_sends_the_item_passive_when_no_earlier_package_was_approved()
    {
        var (client, package) = await Package("Withdrawn");
        // Marks this package as status 1 straight in the database, so the withdraw (type -1) acts
        // on a decided package; with no earlier approved package for the page, the page goes out
        // with status 0.
        factory.Query(db => { db.Packages.Find(package)!.PACK_Status = 1; return db.SaveChanges(); });

        var reply = await Send(client, "/Publish/approve", new { id = package, type = -1 });

        var body = JObject.Parse(factory.Calls.Single(c => c.Path == "/publish/syncpage").Body);
        // status 0 and isPublishPackage false show the page was sent passive rather than
        // republished.
        Assert.Equal((0, false, "Withdrawn"), ((int)body["status"]!, (bool)body["isPublishPackage"]!, (string)body["page"]!["PAG_Title"]));
        Assert.StartsWith(SqliteCannotRunTSql, (string)reply["data"]!["error"]);
    }

    [Fact]
    public async Task ApproveAll_approves_every_pending_package_in_type_order()
    {
        var (client, package) = await Package("All");

        // Approves every pending package in one call with no body; failures are collected rather
        // than stopping the run.
        var reply = await Send(client, "/Publish/approveallpackages");

        // The receiver answers SQLite's error, so the package failed and stays pending.
        Assert.False((bool)reply["success"]!);
        Assert.Contains(reply["data"]!["errorPackages"]!, p => (int)p["id"]! == package);
        Assert.True(await Pending(client, package));
        Assert.Contains(factory.Calls, c => c.Path == "/publish/syncpage" && (string)JObject.Parse(c.Body)["page"]!["PAG_Title"] == "All");
    }

    [Fact]
    public async Task The_previous_servers_pending_packages_are_listed_and_pulled_and_stay_pending_when_the_pull_fails()
    {
        var (client, package) = await Package("Previous");

        // The previous server is this same program, so its list already holds the package just
        // added, fetched with a bearer token.
        Assert.Contains((await Send(client, "/Publish/getprevpacklist"))["data"]!["objects"]!, p => (int)p["id"]! == package);
        Assert.Contains(factory.Calls, c => c.Path == "/publish/list" && c.Auth!.StartsWith("Bearer "));

        // The pull reads the package detail from the previous server and then tries to apply it
        // locally.
        var pulled = await Send(client, "/Publish/syncprevpackage", new { packID = package });
        Assert.Contains(factory.Calls, c => c.Path == $"/publish/getpackdetail?packID={package}");
        Assert.StartsWith(SqliteCannotRunTSql, (string)pulled["data"]!["error"]);
        Assert.False((bool)pulled["success"]!);
        // Because applying the package failed, the previous server is never told to change its
        // status.
        Assert.DoesNotContain(factory.Calls, c => c.Path == "/publish/updatepackagestatus");
        Assert.True(await Pending(client, package));
    }

    [Fact]
    public async Task The_receiver_refuses_a_sub_menu_whose_parent_it_lacks()
    {
        var client = await factory.SignIn();
        // Parent 9999 does not exist on the receiver, so the sub-menu is refused before any SQL
        // runs.
        var menu = new MenuModel { id = 9998, parentID = 9999, status = 1, menu = new Menu { MNU_ID = 9998, MNU_ParentID = 9999 }, submenus = [] };
        Assert.Equal("Üst sayfa henüz yayına alınmamış.", (string)(await Send(client, "/Publish/syncmenu", menu))["error"]);
    }

    [Fact]
    public async Task The_receivers_refuse_a_user_without_the_publish_right()
    {
        var editor = await factory.SignInEditor();
        // The rights check comes before the body is used, so the same placeholder body (id 9990,
        // status 1) serves every receiver.
        foreach (var action in new[] { "syncpage", "syncmenu", "syncfile", "syncsetting", "syncpcom", "synccontainer", "SyncPageForPassivePcom" })
            Assert.Equal("Yetkinizin olmadığı sayfaya erişmeye çalışıyorsunuz", (string)(await Send(editor, $"/Publish/{action}", new { id = 9990, status = 1 }))["error"]);
    }

    [Theory]
    [InlineData("syncmenu", "/publish/syncmenu")]
    [InlineData("syncsetting", "/publish/syncsetting")]
    [InlineData("syncfile", "/publish/syncfile")]
    [InlineData("synccontainer", "/publish/synccontainer")]
    [InlineData("syncpcom", "/publish/syncpcom")]
    [InlineData("syncpage", "/publish/syncpage")]
    [InlineData("syncallpage", "/publish/syncpage")]
    [InlineData("syncallsubpage", "/publish/syncpage")]
    [InlineData("SyncPageForPassivePcom", "/publish/SyncPageForPassivePcom")]
    [InlineData("syncpagebackup", "/publish/syncallpage?id={0}&userCheck=false&note=")]
    public async Task A_publisher_sends_the_item_to_the_next_server(string action, string path)
    {
        // Every case creates a parent and a child page; only syncallsubpage sends by the parent.
        var client = await factory.SignIn();
        var parent = Page("Parent");
        var page = Page("Sent", parent);
        // Picks the row to send for each action; the page actions fall through to the child page.
        var id = action switch
        {
            "syncmenu" => factory.Add(new Menu { MNU_Title = "Main", MNU_Status = 1 }),
            "syncsetting" => factory.Add(new Setting { SET_Name = "site", SET_Value = "x", SET_Status = 1 }),
            "syncfile" => factory.Add(new FileRow { FL_Name = "f", FL_Status = 1 }),
            "synccontainer" => factory.Add(new Container { CON_PageID = page, CON_Status = 1 }),
            "syncpcom" => factory.Add(new PageComponent { PCOM_PageID = page, PCOM_Status = 1, PCOM_ComponentID = factory.Add(new Component { COM_Name = "c", COM_TypeID = 1 }) }),
            "syncallsubpage" => parent,
            _ => page
        };
        // Clears the calls made while creating the rows, so First below finds the send itself.
        factory.Calls.Clear();

        var reply = await Send(client, $"/Publish/{action}?id={id}");

        // string.Format fills {0} only in the syncpagebackup path, e.g. id 12 gives
        // "/publish/syncallpage?id=12&userCheck=false&note="; the other paths have no placeholder
        // and stay unchanged.
        var call = factory.Calls.First(c => c.Path == string.Format(path, id));
        Assert.StartsWith("Bearer ", call.Auth);
        // syncallsubpage is sent for the parent but forwards the child, so the body's id is the
        // child page; a bodiless call such as syncpagebackup's is skipped.
        if (call.Body != null) Assert.Equal(action == "syncallsubpage" ? page : id, (int)JObject.Parse(call.Body).GetValue("id", StringComparison.OrdinalIgnoreCase)!);
        // The receiver's answer: SQLite cannot run the T-SQL, except that the container is already stored and PCOMs are marked passive.
        Assert.Equal(action == "SyncPageForPassivePcom", (bool)reply["status"]!);
        // Only these two actions answer without reaching the receiver's T-SQL, so the others must
        // carry SQLite's error.
        if (action is not ("synccontainer" or "SyncPageForPassivePcom")) Assert.StartsWith(SqliteCannotRunTSql, (string)reply["error"]);
    }

    [Theory]
    [InlineData("syncmenu")]
    [InlineData("syncsetting")]
    [InlineData("syncfile")]
    [InlineData("synccontainer")]
    [InlineData("syncpcom")]
    public async Task Sending_an_unknown_item_answers_that_it_is_not_found(string action)
    {
        var client = await factory.SignIn();
        // Id 9999 has no row for any of these item types.
        Assert.Equal("İçerik bulunamadı.", (string)(await Send(client, $"/Publish/{action}?id=9999"))["error"]);
    }

    [Fact]
    public void The_wire_models_build_the_receivers_T_SQL_from_their_rows_with_the_models_status()
    {
        // The model's status 0 overrides the row's PAG_Status 1, and the language list is written
        // as a JSON string.
        var page = new PageModel(new Page { PAG_ID = 7, PAG_TypeID = 2, PAG_Status = 1, PAG_Title = "Ana", PAG_CreateDate = new DateTime(2024, 1, 5, 10, 20, 30), PageType = new PageType { PGT_ID = 2, PGT_Name = "Basic" } })
            { status = 0, languages = [new Language("tr", 7, "http://ui/ana")] };
        // Dates are written as ISO text with milliseconds, e.g. 10:20:30 becomes "10:20:30.000".
        var update = PageModel.UpdatePageQuery(page);
        Assert.StartsWith("UPDATE [dbo].[PAG_PAGE] SET [PAG_ParentID] = NULL, [PAG_TypeID] = 2, [PAG_Order] = NULL, [PAG_Version] = NULL, [PAG_Status] = 0,", update);
        Assert.Contains("[PAG_Title] = N'Ana',", update);
        Assert.Contains("""[PAG_Language] = N'[{"lang":"tr","id":7,"url":"http://ui/ana"}]',""", update);
        Assert.Contains("[PAG_CreateDate] = '2024-01-05T10:20:30.000',", update);
        Assert.EndsWith("WHERE [PAG_ID] = 7;", update);
        // The insert lists PAG_ID explicitly, so the receiver keeps the sender's ids.
        Assert.StartsWith("INSERT INTO [dbo].[PAG_PAGE] ([PAG_ID], [PAG_ParentID], [PAG_TypeID],", PageModel.AddPageQuery(page));
        Assert.Equal("INSERT INTO [dbo].[PGT_PAGE_TYPE] ([PGT_ID], [PGT_Name], [PGT_Slug], [PGT_CssClass], [PGT_Components], [PGT_Status], [PGT_HasSubPage]) VALUES (2, N'Basic', NULL, NULL, NULL, NULL, NULL);",
            PageTypeModel.AddPageTypeQuery(page.typeModel));

        // The single quote in O'Brien is doubled inside the N'' literal, and status 0 again
        // overrides MNU_Status 1.
        var menu = new MenuModel(new Menu { MNU_ID = 3, MNU_Title = "O'Brien", MNU_Status = 1 }, []) { status = 0 };
        Assert.Equal("INSERT INTO [dbo].[MNU_MENU] ([MNU_ID], [MNU_ParentID], [MNU_Order], [MNU_Status], [MNU_Title], [MNU_Url], [MNU_Slug], [MNU_Icon], [MNU_Target], [MNU_Class], [MNU_Description], [MNU_Image]) VALUES (3, NULL, NULL, 0, N'O''Brien', NULL, NULL, NULL, NULL, NULL, NULL, NULL);",
            MenuModel.InsertScriptFromMenuModel(menu, null, null));
        // SET_Status 1 on the row is written as 0, taken from the model's status.
        Assert.Equal("INSERT INTO [dbo].[SET_SETTING] ([SET_ID], [SET_ParentID], [SET_Name], [SET_Type], [SET_Value], [SET_Status]) VALUES (4, NULL, N'site', NULL, N'x', 0);",
            SettingModel.InsertScriptFromSettingModel(new SettingModel(new Setting { SET_ID = 4, SET_Name = "site", SET_Value = "x", SET_Status = 1 }) { status = 0 }, null));
        // With no status set on the model, the row's FL_Status 1 is kept.
        Assert.Equal("INSERT INTO [dbo].[FL_FILE] ([FL_ID], [FL_Name], [FL_Slug], [FL_Link], [FL_TypeID], [FL_Date], [FL_Status]) VALUES (5, N'f', NULL, NULL, 1, NULL, 1);",
            FileModel.InsertScriptFromFileModel(new FileModel(new FileRow { FL_ID = 5, FL_Name = "f", FL_TypeID = 1, FL_Status = 1 }), null, null));

        // The sub-component in subPcoms yields a second INSERT in the same script.
        var pcom = new PcomModel(new PageComponent { PCOM_ID = 8, PCOM_PageID = 7, PCOM_ComponentID = 9, subPcoms = [new PageComponent { PCOM_ID = 10, PCOM_PageID = 7, PCOM_ComponentID = 9, PCOM_ParentID = 8 }] });
        var rows = PcomModel.InsertScriptFromPcomModel(pcom, null, null, true);
        // Splitting on the INSERT prefix gives one more piece than occurrences, so two inserts
        // give three pieces and the count is 2.
        Assert.Equal(2, rows.Split("INSERT INTO [dbo].[PCOM_PAGE_COMPONENT] ([PCOM_ID], [PCOM_PageID], [PCOM_ComponentID], [PCOM_ContainerID],").Length - 1);
        // The sub-row's parent 8 lands in the ninth value, after four NULL columns.
        Assert.Contains("VALUES (10, 7, 9, NULL, NULL, NULL, NULL, NULL, 8,", rows);
        Assert.Equal("INSERT INTO [dbo].[CON_CONTAINER] ([CON_ID], [CON_PageID], [CON_ParentID], [CON_Status], [CON_Order], [CON_Name], [CON_Slug], [CON_CSS], [CON_CreateDate]) VALUES (6, 7, NULL, 1, NULL, N'Main', NULL, NULL, NULL);",
            PContainerModel.InsertScriptFromContainerModel(new PContainerModel(new Container { CON_ID = 6, CON_PageID = 7, CON_Status = 1, CON_Name = "Main" }), null));
        // Each delete removes one row by its id column only.
        Assert.Equal(["DELETE FROM [dbo].[MNU_MENU] WHERE [MNU_ID] = 3;", "DELETE FROM [dbo].[SET_SETTING] WHERE [SET_ID] = 4;", "DELETE FROM [dbo].[FL_FILE] WHERE [FL_ID] = 5;",
                "DELETE FROM [dbo].[PCOM_PAGE_COMPONENT] WHERE [PCOM_ID] = 8;", "DELETE FROM [dbo].[CON_CONTAINER] WHERE [CON_ID] = 6;"],
            [MenuModel.DeleteScriptFromMNU_MENU(3), SettingModel.DeleteScriptFromSET_SETTING(4), FileModel.DeleteScriptFromFL_FILE(5),
                PcomModel.DeleteQueryPCOM_PAGE_COMPONENT(8), PContainerModel.DeleteQueryCON_CONTAINER(6)]);
    }
}
