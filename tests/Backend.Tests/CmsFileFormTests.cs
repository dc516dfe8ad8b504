/*
 * These tests drive the file and form endpoints through an in-memory test server built by
 * CmsFactory. CmsFactory points file storage at the fixture folder and routes the program's
 * outgoing calls on the named client back into the same server, recording each one. Each test
 * signs in through the login endpoint to get a bearer token, then creates folders, uploads and
 * forms through the API. It checks the JSON replies, the files written to disk and the recorded
 * outgoing requests. One test starts an external Python script on the port read from appsettings
 * and kills it afterwards.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Dashboard.Backend.BLL.Helpers;
using Dashboard.Backend.DAL;
using Dashboard.Backend.DAL.Entity;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using File = System.IO.File;

namespace Backend.Tests;

/// <summary>
/// The program without the captcha check, its files and contact-form files in the test folder, and
/// this same program as its next and previous server, reached through the named client
/// "HttpClientWithSSLUntrusted", whose requests are recorded in Calls.
/// </summary>
public class CmsFactory : BackendFactory
{
    /// <summary>
    /// Holds every request sent on the named client, in order, as method, path with query,
    /// Authorization header text (null when absent) and body text (null when there is none). One
    /// factory serves every test in a class, so entries pile up across tests, and a test that
    /// inspects them clears the queue first.
    /// </summary>
    public ConcurrentQueue<(string Method, string Path, string Auth, string Body)> Calls { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The base setup runs first, so the settings below are applied after it.
        base.ConfigureWebHost(builder);
        // Both NextServer and PrevCMSUrl point at localhost, so calls to the other server go to
        // the in-process handler configured below rather than to the network.
        foreach (var (key, value) in new Dictionary<string, string>
        {
            ["Captcha:VerifyUrl"] = "", ["BaseConfig:FilePath"] = $"{Folder}/files", ["BaseConfig:ContactFormFilesPath"] = $"{Folder}/contact/",
            ["BaseConfig:UploadPath"] = "http://site.test/", ["BaseConfig:NextServer"] = "http://localhost", ["BaseConfig:PrevCMSUrl"] = "http://localhost",
            ["BaseConfig:MailTempPath"] = $"{Folder}/", ["BaseConfig:BaseUrl"] = "http://cms.test/"
        })
            builder.UseSetting(key, value);
        // This is registered in ConfigureTestServices, which runs after the program's own service
        // setup. The primary handler is the test server's own handler, so the requests never leave
        // the process. The recorder is added as a delegating handler, so it sees each request
        // before the server does.
        builder.ConfigureTestServices(services => services.AddHttpClient("HttpClientWithSSLUntrusted")
            .ConfigurePrimaryHttpMessageHandler(() => Server.CreateHandler()).AddHttpMessageHandler(() => new Recorder(Calls)));
    }

    class Recorder(ConcurrentQueue<(string, string, string, string)> calls) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            // The body is read as text before the request is passed on. RequestUri is taken as
            // set, because the named client sends absolute request URIs here.
            calls.Enqueue((request.Method.Method, request.RequestUri!.PathAndQuery, request.Headers.Authorization?.ToString(),
                request.Content == null ? null : await request.Content.ReadAsStringAsync(token)));
            return await base.SendAsync(request, token);
        }
    }

    public async Task<HttpClient> SignIn(string user = "admin@cms.local", string password = "Admin123!")
    {
        // The client comes from the test server and starts without credentials.
        var client = CreateClient();
        // Posts the credentials and reads data.token from the reply. A failed login leaves data
        // null, so the indexing throws here instead of returning a client that is not signed in.
        var token = (string)(await Send(client, "/auth/login", new { username = user, password }))["data"]!["token"];
        // Sets the token as a default header, so every later call on this client is sent as this
        // user.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>Signs in a user with no operation claim and no publish right, made on first use.</summary>
    public Task<HttpClient> SignInEditor()
    {
        // Checks for the user first, so calling this from several tests of one fixture inserts the
        // row only once.
        if (!Query(db => db.Users.Any(u => u.USR_Email == "ed@x.io")))
        {
            // Hashes the password with the same helper the program uses, so the login endpoint can
            // verify it against the stored hash and salt.
            HashingHelper.CreatePasswordHash("Editor1!", out var hash, out var salt);
            Add(new User { USR_Name = "Ed", USR_Email = "ed@x.io", USR_PasswordHash = hash, USR_PasswordSalt = salt });
        }
        return SignIn("ed@x.io", "Editor1!");
    }

    public T Query<T>(Func<CmsDbContext, T> read)
    {
        // Each call gets a new context from the registered factory and disposes it on return. The
        // delegate must therefore materialise its result before returning, because a deferred
        // query would run against a disposed context.
        using var db = Services.GetRequiredService<IDbContextFactory<CmsDbContext>>().CreateDbContext();
        return read(db);
    }

    /// <summary>Stores a row and answers its new key.</summary>
    public int Add<T>(T row) where T : class => Query(db =>
    {
        db.Add(row);
        db.SaveChanges();
        // The key is read after SaveChanges, when the database-generated value has been filled
        // into the entry. It takes the first primary-key property and casts it to int, so it
        // assumes a single integer key.
        return (int)db.Entry(row).Properties.First(p => p.Metadata.IsPrimaryKey()).CurrentValue!;
    });

    /// <summary>GET without a body, else POST of the body (JSON unless it is already content); the reply as JSON.</summary>
    public static async Task<JToken> Send(HttpClient client, string url, object body = null)
    {
        // Multipart or form-encoded content passes through unchanged, and any other object is
        // serialised to JSON.
        var reply = body == null ? await client.GetAsync(url)
            : await client.PostAsync(url, body as HttpContent ?? new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        // The status code is never checked, so error replies are parsed too and tests can assert
        // on their message. DateParseHandling.None keeps date strings exactly as the server wrote
        // them, so tests compare plain text.
        return JsonConvert.DeserializeObject<JToken>(await reply.Content.ReadAsStringAsync(), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })!;
    }

    public static int FreePort()
    {
        // Port 0 makes the operating system pick an unused loopback port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The listener is stopped, so the port is free for the process started next.
        listener.Stop();
        return port;
    }

    /// <summary>Starts a stand-in and waits until it listens on the port.</summary>
    public static Process Start(string file, string args, int port)
    {
        // Standard output is redirected, so the child's output does not go to the test console.
        var process = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true })!;
        // Tries up to 100 times with a 100 ms sleep after each failed try, which is about ten
        // seconds in all.
        for (var i = 0; i < 100; i++, Thread.Sleep(100))
            try { using var probe = new TcpClient("127.0.0.1", port); return process; } catch (SocketException) { }
        // On timeout the process is killed, and the exception message carries the arguments that
        // were used.
        process.Kill();
        throw new TimeoutException(args);
    }
}

/// <summary>
/// xUnit gives every test in this class one shared CmsFactory, so the database, the files and Calls
/// build up across tests. Each test therefore uses its own folder name or form type number (10 to
/// 18), so it never sees another test's rows.
/// </summary>
public class CmsFileFormTests(CmsFactory factory) : IClassFixture<CmsFactory>
{
    static Task<JToken> Send(HttpClient client, string url, object body = null) => CmsFactory.Send(client, url, body);

    /// <summary>
    /// Builds the multipart fields TypeId and Files (with the file name) that the upload endpoints
    /// read. Name is added only when given.
    /// </summary>
    static MultipartFormDataContent Upload(int folder, string file, string text, string name = null)
    {
        var content = new MultipartFormDataContent { { new StringContent(folder.ToString()), "TypeId" }, { new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "Files", file } };
        if (name != null) content.Add(new StringContent(name), "Name");
        return content;
    }

    async Task<(HttpClient, int)> NewFolder(string name)
    {
        var client = await factory.SignIn();
        // The folder id is read from data.flT_ID in the create reply.
        return (client, (int)(await Send(client, "/File/createfolder", new { name }))["data"]!["flT_ID"]!);
    }

    /// <summary>
    /// Uploads are stored under files/{folder id}/{slug}.
    /// </summary>
    string Stored(int folder, string slug) => File.ReadAllText($"{factory.Folder}/files/{folder}/{slug}");

    [Fact]
    public async Task Folders_are_made_renamed_and_deleted_only_when_empty()
    {
        var (client, folder) = await NewFolder("Docs");
        Assert.True(Directory.Exists($"{factory.Folder}/files/{folder}"));
        // editfolder is sent as form-encoded fields, not JSON.
        await Send(client, "/File/editfolder", new FormUrlEncodedContent(new Dictionary<string, string> { ["Id"] = $"{folder}", ["Name"] = "Papers" }));
        Assert.Contains((await Send(client, "/File/list"))["data"]!["folders"]!, f => (int)f["id"]! == folder && (string)f["name"] == "Papers");
        var file = (int)(await Send(client, "/File/uploadfile", Upload(folder, "a.txt", "a")))["data"]![0]!["id"]!;

        // The folder still holds a file, so the delete is refused and the folder stays.
        Assert.Equal("Klasör boş olmadığı için silinemez", (string)(await Send(client, "/File/deletefolder", new { id = folder }))["message"]);
        await Send(client, "/File/delete", new { ids = new[] { file } });
        // After the file is deleted, the same request succeeds and the directory is removed from
        // disk.
        Assert.True((bool)(await Send(client, "/File/deletefolder", new { id = folder }))["success"]!);
        Assert.False(Directory.Exists($"{factory.Folder}/files/{folder}"));
        // A third request for the same id now gets the not-found message.
        Assert.Equal("Klasör bulunamadı", (string)(await Send(client, "/File/deletefolder", new { id = folder }))["message"]);
    }

    [Fact]
    public async Task Uploadfile_stores_each_upload_under_a_free_name_linked_under_the_upload_path()
    {
        var (client, folder) = await NewFolder("Reports");
        await Send(client, "/File/uploadfile", Upload(folder, "Report One.txt", "v1"));
        // The second upload has the same file name as the first, so it must not overwrite the
        // first one.
        var second = (await Send(client, "/File/uploadfile", Upload(folder, "Report One.txt", "v2")))["data"]![0]!;

        // The name is lowercased and spaces become hyphens: "Report One.txt" becomes
        // report-one.txt. A clash then adds -1, giving report-one-1.txt. The link is UploadPath +
        // uploads/{folder}/{slug}.
        Assert.Equal($"http://site.test/uploads/{folder}/report-one-1.txt", (string)second["link"]);
        Assert.Equal(("v1", "v2"), (Stored(folder, "report-one.txt"), Stored(folder, "report-one-1.txt")));
        // A form with TypeId but no Files part is answered with the not-found message.
        Assert.Equal("Dosya bulunamadı", (string)(await Send(client, "/File/uploadfile", new MultipartFormDataContent { { new StringContent($"{folder}"), "TypeId" } }))["message"]);
    }

    [Fact]
    public async Task Softupload_replaces_the_content_of_the_file_with_the_same_name()
    {
        var (client, folder) = await NewFolder("Images");
        var first = (await Send(client, "/File/softupload", Upload(folder, "logo.png", "old", "Logo")))["data"]![0]!;
        var second = (await Send(client, "/File/softupload", Upload(folder, "logo.png", "new")))["data"]![0]!;

        // softupload reuses the row with the same file name: the id stays the same, and so does
        // the title from the first upload, even though the second upload sends no Name.
        Assert.Equal(((int)first["id"]!, "Logo"), ((int)second["id"]!, (string)second["name"]));
        Assert.Equal("new", Stored(folder, "logo.png"));
        // The replace does not add a second row to the folder.
        Assert.Single((await Send(client, $"/File/list?id={folder}"))["data"]!["files"]!);
    }

    [Fact]
    public async Task Files_are_listed_by_folder_and_found_by_name_with_the_read_permission()
    {
        var (client, folder) = await NewFolder("Listed");
        await Send(client, "/File/uploadfile", Upload(folder, "budget.xlsx", "b", "Budget 2024"));
        await Send(client, "/File/uploadfile", Upload(folder, "plan.txt", "p", "Plan"));

        // The file uploaded later comes first, so the list is newest first. A given Name becomes
        // the title.
        Assert.Equal(["Plan", "Budget 2024"], (await Send(client, $"/File/list?id={folder}"))["data"]!["files"]!.Select(f => (string)f["name"]));
        Assert.Equal(2, (await Send(client, $"/File/listforpage?id={folder}"))["data"]!.Count());
        // search matches part of the title and reports the name of the folder that holds the file.
        Assert.Equal("Listed", (string)(await Send(client, "/File/search?key=Budget"))["data"]!.Single()["typeName"]);

        var editor = await factory.SignInEditor();
        // The editor has no operation claim, so the list is refused with 403 instead of an error
        // body.
        Assert.Equal(HttpStatusCode.Forbidden, (await editor.GetAsync("/File/list")).StatusCode);
    }

    [Fact]
    public async Task Rename_changes_the_title_and_refuses_an_unknown_file()
    {
        var (client, folder) = await NewFolder("Renamed");
        var id = (int)(await Send(client, "/File/uploadfile", Upload(folder, "x.txt", "x")))["data"]![0]!["id"]!;

        var renamed = (await Send(client, "/File/rename", new { id, name = "Minutes" }))["data"]!;
        // rename changes only the title. The slug, and so the stored file name, stays x.txt.
        Assert.Equal(("Minutes", "x.txt"), ((string)renamed["name"], (string)renamed["slug"]));
        // 9999 is an id no test creates.
        Assert.Equal("Dosya bulunamadı", (string)(await Send(client, "/File/rename", new { id = 9999, name = "y" }))["message"]);
    }

    [Fact]
    public async Task Delete_removes_the_rows_and_the_stored_files()
    {
        var (client, folder) = await NewFolder("Deleted");
        var id = (int)(await Send(client, "/File/uploadfile", Upload(folder, "gone.txt", "g")))["data"]![0]!["id"]!;

        Assert.True((bool)(await Send(client, "/File/delete", new { ids = new[] { id } }))["success"]!);
        Assert.Empty((await Send(client, $"/File/list?id={folder}"))["data"]!["files"]!);
        Assert.False(File.Exists($"{factory.Folder}/files/{folder}/gone.txt"));
    }

    /// <summary>
    /// Wraps the form in a "form" object and turns each (name, value) pair into a FormDatas item
    /// with FDT_Name and FDT_Value.
    /// </summary>
    static object Form(int type, string date, params (string Name, string Value)[] data) =>
        new { form = new { FRM_Type = type, FRM_Date = date, FormDatas = data.Select(d => new { FDT_Name = d.Name, FDT_Value = d.Value }) } };

    static async Task<int> CreateForm(HttpClient client, int type, string date, params (string, string)[] data)
    {
        Assert.True((bool)(await Send(client, "/Form/create", Form(type, date, data)))["data"]!);
        // create returns only a bool, so the new id is taken as the largest frM_ID of this type.
        // This holds because ids increase and each test uses a type of its own.
        return (int)(await Send(client, "/Form/getall"))["data"]!.Where(f => (int)f["frM_Type"]! == type).Max(f => (int)f["frM_ID"]!);
    }

    [Fact]
    public async Task Forms_are_created_and_read_back()
    {
        var client = await factory.SignIn();
        var id = await CreateForm(client, 10, "2024-05-01T09:30:00", ("name", "Ayşe"));

        // The date comes back exactly as it was sent, because Send does not parse dates.
        Assert.Equal("2024-05-01T09:30:00", (string)(await Send(client, $"/Form/getbyid?id={id}"))["data"]!["frM_Date"]);
        Assert.Equal("İçerik bulunamadı.", (string)(await Send(client, "/Form/getbyid?id=9999"))["message"]);
    }

    [Fact]
    public async Task Forms_are_updated_and_deleted_and_unknown_ones_are_refused()
    {
        var client = await factory.SignIn();
        var id = await CreateForm(client, 11, "2024-05-01");

        Assert.True((bool)(await Send(client, "/Form/update", new { form = new { FRM_ID = id, FRM_Type = 12, FRM_Date = "2024-06-01" } }))["success"]!);
        Assert.Equal(12, (int)(await Send(client, $"/Form/getbyid?id={id}"))["data"]!["frM_Type"]!);
        Assert.True((bool)(await Send(client, "/Form/delete", new { form = new { FRM_ID = id } }))["success"]!);
        // Once the form is deleted, both update and a second delete answer with the not-found
        // message.
        foreach (var action in new[] { "update", "delete" })
            Assert.Equal("İçerik bulunamadı.", (string)(await Send(client, $"/Form/{action}", new { form = new { FRM_ID = id, FRM_Type = 12, FRM_Date = "2024-06-01" } }))["message"]);
    }

    /// <summary>
    /// Turns each pivoted row into its cell values joined by '|'. The last cell is dropped because
    /// it is the date column, which is the last entry in fields. For example, id 7 with a name, a
    /// file and no email gives "7|name|cv.pdf|".
    /// </summary>
    static IEnumerable<string> Rows(JToken list) => list["datas"]!.Select(r => string.Join("|", r["data"]!.SkipLast(1).Select(d => (string)d["value"])));

    [Fact]
    public async Task List_pivots_the_form_data_of_a_type_within_the_dates()
    {
        var client = await factory.SignIn();
        var ali = await CreateForm(client, 13, "2024-05-01", ("Name", "Ali"), ("email", "ali@x.io"));
        var ayse = await CreateForm(client, 13, "2024-05-03", ("name", "Ayşe"), ("file", "cv.pdf"), ("file", "letter.pdf"));
        await CreateForm(client, 13, "2024-05-04");

        var list = (await Send(client, "/Form/list?typeId=13"))["data"]!;
        // Column names are upper-cased, so "Name" and "name" share one column. Columns follow the
        // newest form first, with ID first and the date column last.
        Assert.Equal(["ID", "NAME", "FILE", "EMAIL", "KAYIT TARİHİ"], list["fields"]!.Values<string>());
        // A form with two values under the same name gives one row per value, and the later rows
        // leave the other cells empty. The form with no data gives no row. Rows come newest first.
        Assert.Equal([$"{ayse}|Ayşe|cv.pdf|", $"{ayse}||letter.pdf|", $"{ali}|Ali||ali@x.io"], Rows(list));
        // totalCount is 3 because it counts the form without data too. containsFileCount is 2 even
        // though only one form holds files.
        Assert.Equal((3, 2), ((int)list["totalCount"]!, (int)list["containsFileCount"]!));
        Assert.Equal([$"{ayse}|Ayşe|cv.pdf|", $"{ayse}||letter.pdf|"], Rows((await Send(client, "/Form/list?typeId=13&onlyContainsFile=true"))["data"]!));
        // Only the first form falls inside the date range, so the columns shrink to those its data
        // has and the row has three cells.
        Assert.Equal([$"{ali}|Ali|ali@x.io"], Rows((await Send(client, "/Form/list?typeId=13&startDate=2024-04-30&endDate=2024-05-02"))["data"]!));
    }

    [Fact]
    public async Task GetTotalCounts_counts_the_forms_of_a_type_and_those_with_files()
    {
        var client = await factory.SignIn();
        await CreateForm(client, 14, "2024-05-01", ("file", "a.pdf"));
        await CreateForm(client, 14, "2024-05-02", ("file", ""));

        var counts = (await Send(client, "/Form/GetTotalCounts?typeId=14"))["data"]!;
        // A file entry with an empty value counts as not containing a file, so the two forms split
        // one and one.
        Assert.Equal((2, 1, 1), ((int)counts["totalCount"]!, (int)counts["containsFileCount"]!, (int)counts["notContainsFileCount"]!));
    }

    [Fact]
    public async Task Export_writes_the_forms_of_a_type_as_csv()
    {
        var client = await factory.SignIn();
        var first = await CreateForm(client, 15, "2024-05-01", ("name", "Ali"));
        var second = await CreateForm(client, 15, "2024-05-02", ("name", "Ayşe"), ("city", "İzmir"));

        var reply = await client.GetAsync("/Form/export?typeid=15");
        // Empty lines are removed, so a trailing newline adds no entry.
        var lines = (await reply.Content.ReadAsStringAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("Form.csv", reply.Content.Headers.ContentDisposition!.FileName);
        Assert.Equal(3, lines.Length);
        // Cells are separated by ';', the header is upper-cased, and every line ends with a
        // separator.
        Assert.Equal("ID;NAME;CITY;DATE;", lines[0]);
        Assert.StartsWith($"{second};Ayşe;İzmir;", lines[1]);
        // The older form comes last, and its missing city is left as an empty cell.
        Assert.StartsWith($"{first};Ali;;", lines[2]);
        // Only a start date: from that day up to today.
        var since = (await client.GetStringAsync("/Form/export?typeid=15&startDate=2024-05-02")).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // Only the header and the second form remain.
        Assert.Equal(2, since.Length);
        Assert.StartsWith($"{second};Ayşe;İzmir;", since[1]);
    }

    [Fact]
    public async Task Export_quotes_a_value_holding_the_separator_a_quote_or_a_line_break()
    {
        var client = await factory.SignIn();
        var id = await CreateForm(client, 18, "2024-05-01", ("address", "Main St; 5"), ("note", "say \"hi\"\nbye"));

        // A value holding ';', a quote or a newline is wrapped in quotes, and inner quotes are
        // doubled. The newline stays inside the quoted value, which is why this test compares the
        // raw text instead of splitting it into lines.
        Assert.StartsWith($"ID;ADDRESS;NOTE;DATE;\n{id};\"Main St; 5\";\"say \"\"hi\"\"\nbye\";", await client.GetStringAsync("/Form/export?typeid=18"));
    }

    [Fact]
    public async Task DownloadAll_zips_only_existing_files_inside_the_contact_form_folder()
    {
        var client = await factory.SignIn();
        // The contact folder, a subfolder of it, and a file outside it are made directly on disk.
        Directory.CreateDirectory($"{factory.Folder}/contact/sub");
        File.WriteAllText($"{factory.Folder}/contact/cv.pdf", "cv");
        File.WriteAllText($"{factory.Folder}/contact/sub/a.txt", "a");
        File.WriteAllText($"{factory.Folder}/secret.txt", "s");

        // The list mixes a plain name, a subfolder path, a path that climbs out of the folder, and
        // a name with no file behind it.
        var reply = await client.PostAsync("/Form/downloadAll", new StringContent("""{"files":["cv.pdf","sub/a.txt","../secret.txt","missing.pdf"]}""", Encoding.UTF8, "application/json"));
        using var zip = new ZipArchive(await reply.Content.ReadAsStreamAsync());
        var name = reply.Content.Headers.ContentDisposition!.FileName;
        Assert.StartsWith("ALL_", name);
        // The entries sit under a top-level folder named like the download. Only the two files
        // inside the contact folder are kept, the subfolder path is reduced to the bare file name,
        // and the outside and missing names are dropped.
        Assert.Equal([$"{name}/cv.pdf", $"{name}/a.txt"], zip.Entries.Select(e => e.FullName));
    }

    [Fact]
    public async Task List_with_isPreprod_reads_the_production_server()
    {
        var client = await factory.SignIn();
        var id = await CreateForm(client, 16, "2024-05-01", ("name", "Prod"));
        // Earlier tests' requests are cleared, so the check below sees only this request's calls.
        factory.Calls.Clear();

        // isPreprod=true makes the program fetch the list from its previous server, which here is
        // the same test server reached through the recorder.
        var list = (await Send(client, "/Form/list?typeId=16&isPreprod=true"))["data"]!;
        Assert.Equal([$"{id}|Prod"], Rows(list));
        // The forwarded call asks with isPreprod=false, so the second server answers from its own
        // data instead of forwarding again. It carries the caller's bearer token, and it sends
        // empty date parameters.
        Assert.Contains(factory.Calls, c => c.Path == "/form/list?typeId=16&isPreprod=false&startDate=&endDate=&" && c.Auth!.StartsWith("Bearer "));
    }

    [Fact]
    public async Task Data_reads_the_forms_from_the_form_host()
    {
        var client = await factory.SignIn();
        var id = await CreateForm(client, 17, "2024-05-01", ("name", "Zeynep"));
        await CreateForm(client, 17, "2024-05-02", ("name", "Can"));
        // The port of the form host is read from the test's appsettings.json under
        // AppSettings:AppSettings.
        var host = new Uri(new ConfigurationBuilder().AddJsonFile("appsettings.json").Build()["AppSettings:AppSettings"]!);
        // The script path is resolved relative to the test output folder.
        var stub = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/FormHost/form_host_stub.py"));
        // The script is given that port and this fixture's database file, so it serves the forms
        // created above.
        using var formHost = CmsFactory.Start("python3", $"{stub} --port {host.Port} --db {factory.Folder}/cms.db", host.Port);
        try
        {
            // A GET with a JSON body. searchValue is itself a JSON string holding the search key.
            var request = new HttpRequestMessage(HttpMethod.Get, "/Form/data") { Content = new StringContent("""{"searchValue":"{\"Key\":\"Zey\"}","typeId":17}""", Encoding.UTF8, "application/json") };
            var data = JToken.Parse(await (await client.SendAsync(request)).Content.ReadAsStringAsync())["data"]!;
            // Only the form whose value contains the key is returned, as form id and value.
            Assert.Equal([(id, "Zeynep")], data["datas"]!.Select(d => ((int)d["fdT_FormID"]!, (string)d["fdT_Value"]!)));
            // The message echoes the URL the program called: the search is serialised again with
            // StartDate and EndDate set to null, then URL-encoded.
            Assert.EndsWith("/api/form/list?typeid=17&search=%7B%22Key%22%3A%22Zey%22%2C%22StartDate%22%3Anull%2C%22EndDate%22%3Anull%7D", (string)data["message"]);
        }
        finally { formHost.Kill(); }
    }
}
