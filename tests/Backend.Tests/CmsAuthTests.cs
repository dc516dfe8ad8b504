using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Dashboard.Backend.BLL.Interfaces.Managers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Dashboard.Backend.DAL.Enums.Enums;

namespace Backend.Tests;

/// <summary>
/// The program with the captcha verifier and the site's cache-clear endpoint running as their
/// stand-ins (python3 processes on free ports).
/// </summary>
public class CmsStubsFactory : BackendFactory
{
    /// <summary>
    /// Filled by the constructor and emptied only by killing each process in Dispose.
    /// </summary>
    readonly List<Process> _stubs = new();
    readonly int _captchaPort, _cachePort;

    public CmsStubsFactory()
    {
        // The captcha secret and the token passed here are the same values given to the program
        // below and used as Login's default captcha. The cache token matches the program's
        // CacheToken setting.
        _captchaPort = Stub("Captcha/captcha_stub.py", "--secret", "test-secret", "--token", "test-token");
        _cachePort = Stub("CacheClear/cache_clear_stub.py", "--token", "cache-token");
    }

    int Stub(string script, params string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root)!;
        // The script path comes first, then "--port" with the chosen port, then the script's own
        // arguments.
        var start = new ProcessStartInfo("python3") { ArgumentList = { Path.Combine(root, "stubs", script), "--port", port.ToString() } };
        args.ToList().ForEach(start.ArgumentList.Add);
        _stubs.Add(Process.Start(start)!);
        for (var i = 0; i < 100; i++, Thread.Sleep(100))
            try { using var c = new TcpClient("127.0.0.1", port); return port; } catch (SocketException) { }
        throw new InvalidOperationException(script + " did not start");
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The base settings are applied first, so these values override any it sets for the same
        // keys.
        base.ConfigureWebHost(builder);
        builder.UseSetting("Captcha:VerifyUrl", $"http://127.0.0.1:{_captchaPort}/recaptcha/api/siteverify");
        builder.UseSetting("Captcha:Secret", "test-secret");
        builder.UseSetting("BaseConfig:CacheClearUrl", $"http://127.0.0.1:{_cachePort}");
        builder.UseSetting("BaseConfig:CacheToken", "cache-token");
        // The test server gives requests no remote address; controllers log it.
        builder.ConfigureTestServices(s => s.AddSingleton<IStartupFilter>(new RemoteAddress()));
    }

    class RemoteAddress : IStartupFilter
    {
        /// <summary>
        /// The middleware is added before the rest of the pipeline, so it runs ahead of every
        /// controller. The ??= keeps an address that a request already has.
        /// </summary>
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            app.Use((context, go) => { context.Connection.RemoteIpAddress ??= IPAddress.Loopback; return go(); });
            next(app);
        };
    }

    protected override void Dispose(bool disposing)
    {
        _stubs.ForEach(p => p.Kill());
        base.Dispose(disposing);
    }
}

/// <summary>Signing in and JSON calls for the content-management tests.</summary>
public static class Cms
{
    public static async Task<JObject> Login(this HttpClient client, string user, string password, string captcha = "test-token") =>
        await client.Post("/Auth/login", new { username = user, password, recaptcha = captcha });

    /// <summary>
    /// The defaults are the seeded administrator's credentials. The token is read from data.token
    /// and set as the client's default Bearer header for all its later calls.
    /// </summary>
    public static async Task<HttpClient> SignIn(this CmsStubsFactory factory, string user = "admin@cms.local", string password = "Admin123!")
    {
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)(await client.Login(user, password))["data"]!["token"]);
        return client;
    }

    public static async Task<JObject> Get(this HttpClient client, string url) => JObject.Parse(await client.GetStringAsync(url));

    /// <summary>
    /// Both Post and Form parse the reply body as JSON whatever the status code, so a refused call
    /// is read from its success and message fields.
    /// </summary>
    public static async Task<JObject> Post(this HttpClient client, string url, object body) =>
        JObject.Parse(await (await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());

    public static async Task<JObject> Form(this HttpClient client, string url, params (string, object)[] fields) =>
        JObject.Parse(await (await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Item1, f.Item2.ToString()))))).Content.ReadAsStringAsync());
}

public class CmsAuthTests : IClassFixture<CmsStubsFactory>
{
    private readonly CmsStubsFactory _factory;

    public CmsAuthTests(CmsStubsFactory factory) => _factory = factory;

    [Fact]
    public async Task Seeded_admin_signs_in_through_the_captcha_and_reads_me()
    {
        var client = await _factory.SignIn();
        var me = await client.Get("/Auth/me");
        Assert.Equal("admin@cms.local", (string)me["data"]!["email"]);
        // Claim 253 is the permission that, added to a role further down, lets a user read
        // Component/getall.
        Assert.Contains(me["data"]!["claims"]!, c => (int)c["id"]! == 253);
    }

    [Theory]
    [InlineData("admin@cms.local", "Admin123!", "", "Captcha doğrulama hatası")]
    [InlineData("admin@cms.local", "Admin123!", "forged", "Captcha doğrulama hatası")]
    [InlineData("admin@cms.local", "admin123!", "test-token", "Kullanıcı adı veya şifre hatalı")]
    [InlineData("nobody@cms.local", "Admin123!", "test-token", "Kullanıcı adı veya şifre hatalı")]
    public async Task Login_refuses_a_bad_captcha_or_password(string user, string password, string captcha, string message)
    {
        // A new client without a token is used, so only the captcha and credentials decide the
        // reply. An empty or unknown captcha gives the captcha message. A wrong-case password and
        // an unknown user give the same credentials message.
        var reply = await _factory.CreateClient().Login(user, password, captcha);
        Assert.False((bool)reply["success"]!);
        Assert.Equal(message, (string)reply["message"]);
    }

    [Fact]
    public void Every_service_manager_and_repository_is_registered()
    {
        using var scope = _factory.Services.CreateScope();
        // Counts every interface in the BLL.Interfaces namespaces of the assembly that holds
        // IAuthManager. Adding or removing one changes the expected 30. Each is resolved inside a
        // scope so that scoped registrations can be built.
        var interfaces = typeof(IAuthManager).Assembly.GetTypes().Where(t => t.IsInterface && t.Namespace!.StartsWith("Dashboard.Backend.BLL.Interfaces")).ToList();
        Assert.Equal(30, interfaces.Count);
        Assert.All(interfaces, t => Assert.NotNull(scope.ServiceProvider.GetService(t)));
    }

    [Fact]
    public async Task Bearer_token_carries_id_email_and_pages_and_limits_the_pages_seen()
    {
        var admin = await _factory.SignIn();
        // The pages string "1,7" must come back in the token as two separate Pages claims.
        await admin.Post("/User/Add", new { name = "Limited", email = "limited@cms.local", password = "Limit123!", pages = "1,7" });
        var limited = await _factory.SignIn("limited@cms.local", "Limit123!");

        var token = new JwtSecurityTokenHandler().ReadJwtToken(limited.DefaultRequestHeaders.Authorization!.Parameter);
        Assert.Equal("limited@cms.local", token.Claims.Single(c => c.Type == "email").Value);
        Assert.Equal(new[] { "1", "7" }, token.Claims.Where(c => c.Type == "Pages").Select(c => c.Value));
        Assert.DoesNotContain(token.Claims, c => c.Type is "name" or "unique_name");

        // Page/ has no [Authorize], yet the bearer token's Pages claims limit what it shows.
        var added = await limited.Post("/Page/Add", new { title = "Top", slug = "top-limited", typeId = 1, parentId = 0 });
        Assert.Equal("Sadece yetkiniz olan sayfalarda yeni sayfa ekleyebilirsiniz", (string)added["message"]);

        // A request without a token is refused with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _factory.CreateClient().GetAsync("/Auth/me")).StatusCode);
        var forged = _factory.CreateClient();
        // Replacing the last two characters of the signature must make the token fail validation,
        // and the request gets 401.
        forged.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.RawData[..^2] + "xx");
        Assert.Equal(HttpStatusCode.Unauthorized, (await forged.GetAsync("/Auth/me")).StatusCode);
    }

    [Fact]
    public async Task Permission_policy_follows_the_users_role()
    {
        var admin = await _factory.SignIn();
        // The role starts with claim 250 only, which does not grant Component/getall, so the
        // user's first call is refused with 403.
        var role = await admin.Post("/Role/add", new { name = "Editors", claims = new[] { 250 } });
        var roleId = (int)role["data"]!["id"]!;
        await admin.Post("/User/Add", new { name = "Ed", email = "ed@cms.local", password = "Ed12345!", roleId });
        var ed = await _factory.SignIn("ed@cms.local", "Ed12345!");

        Assert.Equal(HttpStatusCode.Forbidden, (await ed.GetAsync("/Component/getall?parentID=0")).StatusCode);
        // The user keeps the token issued before the edit, yet the call now succeeds, so the
        // permission check follows the role's current claims rather than only what the token held
        // at sign-in.
        await admin.Post("/Role/edit", new { id = roleId, name = "Editors", claims = new[] { 250, 253 } });
        Assert.True((bool)(await ed.Get("/Component/getall?parentID=0"))["success"]!);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _factory.CreateClient().GetAsync("/Component/getall?parentID=0")).StatusCode);

        Assert.Equal("Editors", (string)(await admin.Get($"/Role/getById?roleId={roleId}"))["data"]!["name"]);
        Assert.Contains((await admin.Get("/Role/getAll"))["data"]!, r => (int)r["id"]! == roleId);
        // The permission list has 13 entries, the same count that User/getclaimlist gives below.
        Assert.Equal(13, (await admin.Get("/Role/getPermissionList"))["data"]!.Count());
        Assert.False((bool)(await admin.Get($"/Role/delete?roleId={roleId}"))["success"]!);
    }

    [Fact]
    public async Task User_actions_list_read_edit_and_delete_users()
    {
        var admin = await _factory.SignIn();
        // Add returns the new user's id directly as data. A second Add with the same e-mail is
        // refused with the in-use message even though its other fields differ.
        var id = (int)(await admin.Post("/User/Add", new { name = "Ann", email = "ann@cms.local", password = "Ann12345!" }))["data"]!;
        Assert.Equal("Bu e-posta adresi kullanılıyor", (string)(await admin.Post("/User/Add", new { email = "ann@cms.local", password = "x" }))["message"]);
        Assert.Contains((await admin.Get("/User/getlist"))["data"]!, u => (string)u["email"]! == "ann@cms.local");
        Assert.Equal(13, (await admin.Get("/User/getclaimlist"))["data"]!.Count());

        // The edit replaces the claims with just 500 and changes the password, so only the new
        // password signs in afterwards.
        await admin.Post("/User/Edit", new { id, name = "Anna", email = "ann@cms.local", password = "New12345!", claims = new[] { 500 } });
        var detail = await admin.Get($"/User/Detail?id={id}");
        Assert.Equal("Anna", (string)detail["data"]!["name"]);
        Assert.Equal(new[] { 500 }, detail["data"]!["claims"]!.Values<int>());
        Assert.False((bool)(await admin.Login("ann@cms.local", "Ann12345!"))["success"]!);
        Assert.True((bool)(await admin.Login("ann@cms.local", "New12345!"))["success"]!);

        Assert.True((bool)(await admin.Get($"/User/delete?userId={id}"))["success"]!);
        // After deletion, Detail answers with the not-found message rather than an error status.
        Assert.Equal("Kullanıcı bulunamadı", (string)(await admin.Get($"/User/Detail?id={id}"))["message"]);
    }

    [Fact]
    public async Task Setting_actions_and_the_log_rows_they_write()
    {
        var admin = await _factory.SignIn();
        // The child setting is created under the parent, so getall by parent_id returns only the
        // child. The "mail_" prefix matches the child but not the parent.
        var parent = (int)(await admin.Post("/Setting/create", new { name = "mail", value = "on" }))["data"]!["id"]!;
        var id = (int)(await admin.Post("/Setting/create", new { name = "mail_port", value = "25", parentId = parent }))["data"]!["id"]!;
        Assert.Equal("2525", (string)(await admin.Post("/Setting/update", new { id, name = "mail_port", value = "2525", parentId = parent }))["data"]!["value"]);
        // An update without an id answers with no message, while an unknown id (9999) gives the
        // not-found message.
        Assert.Null((string)(await admin.Post("/Setting/update", new { name = "no id" }))["message"]);
        Assert.Equal("İçerik bulunamadı.", (string)(await admin.Post("/Setting/update", new { id = 9999, name = "x" }))["message"]);

        Assert.Equal(id, (int)(await admin.Get($"/Setting/getall?parent_id={parent}"))["data"]!.Single()["id"]!);
        Assert.Equal(2, (await admin.Get("/Setting/getall"))["data"]!.Count(s => ((string)s["name"]!).StartsWith("mail")));
        Assert.Equal(id, (int)(await admin.Get("/Setting/getSettings?prefix=mail_"))["data"]!.Single()["id"]!);
        Assert.Equal("2525", (string)(await admin.Get($"/Setting/getbyid?id={id}"))["data"]!["value"]);
        Assert.True((bool)(await admin.Get($"/Setting/delete?id={id}"))["success"]!);
        Assert.False((bool)(await admin.Get($"/Setting/getbyid?id={id}"))["success"]!);

        // Setting log rows, three per page, newest first. This test writes four: two ADDs, one
        // EDIT and one DELETE. The two refused updates write none, so the first page is DELETE,
        // EDIT, ADD and totalCount is 4.
        var logs = (await admin.Get($"/Log/ListWithFilter?page=1&type={(int)LogType.Setting}&itemCount=3"))["data"]!;
        Assert.Equal(new[] { "DELETE", "EDIT", "ADD" }, logs["logs"]!.Select(l => (string)l["loG_Action"]!));
        Assert.Equal(4, (int)logs["totalCount"]!);
        var logId = (int)logs["logs"]![0]!["loG_ID"]!;
        // The newest row, the DELETE, records the id of the deleted child setting.
        Assert.Equal(id, (int)(await admin.Get($"/Log/getbyid?id={logId}"))["data"]!["loG_RecordID"]!);
        Assert.Contains((await admin.Get("/Log/getall"))["data"]!, l => (int)l["loG_ID"]! == logId);
    }
}
