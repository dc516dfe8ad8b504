/*
 * These tests drive pages, page types, page components, components, containers and menus through
 * HttpClient extension helpers. Site builds the test data through the API itself: a component with
 * a title and a row sub-component, a page type that places it, and pages of that type. The two
 * test classes share the "PageComponent" xUnit collection, so their tests do not run in parallel.
 * Each test names what it creates with its own two-letter slug prefix, so it does not clash with
 * the data other tests leave behind in the same fixture. Several tests read the server's memory
 * cache to check that the cached container list is dropped.
 */
using Dashboard.Backend.BLL.Interfaces.Services;
using Dashboard.Backend.DAL.Entity;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

/// <summary>Components, page types and pages made through the program for the page tests.</summary>
static class Site
{
    /// <summary>A component "{name}" with sub-components "{name}-title" (text) and "{name}-row" (dummy unless rowType says).</summary>
    public static async Task<int> Component(this HttpClient c, string name, int typeId = 1, bool? showInList = true, int rowType = 12) =>
        (int)(await c.Post("/Component/create", new
        {
            componentDto = new { name, slug = name, typeId, status = 1, order = 1, showInList },
            subComponents = new[] { new { name = name + "-title", typeId = 1, order = 1 }, new { name = name + "-row", typeId = rowType, order = 2 } }
                .Select(s => new { s.name, s.typeId, status = 1, s.order, showInList = true })
        }))["data"]!["id"]!;

    /// <summary>A page type placing a new component "{name}": (component id, page type id).</summary>
    public static async Task<(int, int)> Template(this HttpClient c, string name, int rowType = 12)
    {
        // The component is made first because the page type links it by id in its Components
        // field.
        var component = await c.Component(name, rowType: rowType);
        await c.Form("/PageType/create", ("Name", name), ("Slug", name), ("Components", component), ("Status", 1));
        // The create reply is not used. The new type is found in the list by its name, so names
        // given to Template must be unique within a fixture.
        return (component, (int)(await c.Get("/PageType/list"))["data"]!.Single(t => (string)t["name"]! == name)["id"]!);
    }

    /// <summary>
    /// parentId 0 places the page at the top level. The new id is read from paG_ID.
    /// </summary>
    public static async Task<int> Page(this HttpClient c, int type, string slug, int parentId = 0) =>
        (int)(await c.Post("/Page/Add", new { title = slug, slug, typeId = type, status = 1, parentId, order = 1 }))["data"]!["paG_ID"]!;

    public static async Task<JToken> Pcoms(this HttpClient c, int page) => (await c.Get($"/PageComponent/list?pageID={page}"))["data"]!;

    /// <summary>
    /// With passives set, containers that are not active are listed too.
    /// </summary>
    public static async Task<JToken> Containers(this HttpClient c, int page, bool passives = false) =>
        (await c.Get($"/Container/containerlist?pageID={page}&showpassives={passives}"))["data"]!;
}

/// <summary>
/// Shares the "PageComponent" collection with CmsPageTests, so xUnit does not run the two classes
/// in parallel. The fixture belongs to this class alone, so the empty-list check below only has to
/// wait for the other test here to delete its own type.
/// </summary>
[Collection("PageComponent")]
public class CmsPageTypeTests : IClassFixture<CmsStubsFactory>
{
    private readonly CmsStubsFactory _factory;

    public CmsPageTypeTests(CmsStubsFactory factory) => _factory = factory;

    [Fact]
    public async Task Page_type_actions_and_edit_places_and_removes_components_on_its_pages()
    {
        var c = await _factory.SignIn();
        var (hero, type) = await c.Template("pt");
        await c.Component("pt-text", 2);
        var page = await c.Page(type, "pt-page");
        // create with the id of an existing type is refused, whatever name is sent.
        Assert.Equal("Page Type already exists.", (string)(await c.Form("/PageType/create", ("Id", type), ("Name", "again")))["message"]);
        Assert.Contains((await c.Get("/PageType/available"))["data"]!, t => (int)t["id"]! == type);

        // update with status 0 makes the type inactive, and "available" then leaves it out.
        await c.Post("/PageType/update", new { pageTypeDto = new { id = type, name = "pt-renamed", slug = "pt", components = $"{hero}", status = 0 } });
        Assert.Equal("pt-renamed", (string)(await c.Get($"/PageType/detail?id={type}"))["data"]!["name"]);
        Assert.DoesNotContain((await c.Get("/PageType/available"))["data"]!, t => (int)t["id"]! == type);

        // edit takes component slugs: a new one is placed on every page of the type, a dropped one removed.
        await c.Post("/PageType/edit?userid=0", new { id = type, name = "pt", components = $"{hero},pt-text", status = 1 });
        // The added component is placed on the page that already exists, after the component that
        // was there.
        Assert.Equal(new[] { "pt", "pt-text" }, (await c.Pcoms(page)).Select(p => (string)p["componentName"]!));
        await c.Post("/PageType/edit?userid=0", new { id = type, name = "pt", components = $"{hero}", status = 1 });
        // Dropping the slug removes that component from the page again.
        Assert.Equal(new[] { "pt" }, (await c.Pcoms(page)).Select(p => (string)p["componentName"]!));

        // The type cannot be deleted while a page uses it. Hard-deleting the page frees it.
        Assert.Equal("Bu sayfa tipi kullanılan sayfalar olduğu için silinemez.", (string)(await c.Get($"/PageType/delete?id={type}"))["message"]);
        await c.Get($"/Page/delete?pageID={page}&isHardDelete=true");
        Assert.True((bool)(await c.Get($"/PageType/delete?id={type}"))["success"]!);
        // Empty only if the other test of this class has already deleted its type, which it does
        // before it ends.
        Assert.Empty((await c.Get("/PageType/list"))["data"]!);
    }

    [Fact]
    public async Task Page_type_create_answers_the_new_type_and_edit_logs_the_name_it_had()
    {
        var c = await _factory.SignIn();
        var created = await c.Form("/PageType/create", ("Name", "lg"), ("Slug", "lg"), ("Components", ""), ("Status", 1));
        var id = (int)created["data"]!["id"]!;
        // create answers the new type itself, so its id is read straight from the reply.
        Assert.Equal((true, "lg"), ((bool)created["success"]!, (string)created["data"]!["name"]!));

        await c.Post("/PageType/edit?userid=0", new { id, name = "lg-edited", slug = "lg", components = "", status = 1 });
        // itemCount=1 with the page type log filter returns only the newest entry, which is the
        // edit just made.
        var log = (await c.Get($"/Log/ListWithFilter?page=1&type={(int)Dashboard.Backend.DAL.Enums.Enums.LogType.PageType}&itemCount=1"))["data"]!["logs"]![0]!;
        // The old and new values are JSON copies of the row, so PGT_Name shows the name before and
        // after the edit.
        Assert.Equal(("lg", "lg-edited"), ((string)JObject.Parse((string)log["loG_OldValue"]!)["PGT_Name"]!, (string)JObject.Parse((string)log["loG_NewValue"]!)["PGT_Name"]!));
        Assert.True((bool)(await c.Get($"/PageType/delete?id={id}"))["success"]!);
    }
}

[Collection("PageComponent")]
public class CmsPageTests : IClassFixture<CmsStubsFactory>
{
    private readonly CmsStubsFactory _factory;

    public CmsPageTests(CmsStubsFactory factory) => _factory = factory;

    [Fact]
    public async Task Added_pages_get_a_container_and_their_types_components_and_read_back()
    {
        var c = await _factory.SignIn();
        var (hero, type) = await c.Template("rd");
        var parent = await c.Page(type, "rd-parent");
        var child = await c.Page(type, "rd-child", parent);
        // The same slug under the same parent is refused.
        var again = await c.Post("/Page/Add", new { title = "x", slug = "rd-child", typeId = type, parentId = parent });
        Assert.Equal("Sayfa slug'ı aynı yerde kullanılmaktadır.", (string)again["message"]);

        // Adding a page also creates its one container and places the type's components in it.
        Assert.Equal("Default Container", (string)(await c.Containers(child)).Single()["name"]!);
        var pcom = (await c.Pcoms(child)).Single();
        Assert.Equal(hero, (int)pcom["componentID"]!);
        // The sub-components come back in their order field, title first.
        Assert.Equal(new[] { "rd-title", "rd-row" }, pcom["childComponents"]!.Select(p => (string)p["name"]!));

        // preview ends in the full slug path, parent first.
        Assert.EndsWith("/rd-parent/rd-child", (string)(await c.Get($"/Page/list?parentId={parent}"))["data"]!.Single()["preview"]!);
        // multipages answers strings of the form "{id}|{slug}".
        Assert.Contains($"{child}|rd-child", (await c.Get($"/Page/multipages?typeid={type}"))["data"]!.Values<string>());
        // With a language, the title is the full slug path.
        Assert.Contains("rd-parent/rd-child", (await c.Get("/Page/listwithlang?lang=tr"))["data"]!.Select(p => (string)p["title"]!));
        // The search matches part of the title regardless of case: "RD-CH" finds rd-child.
        Assert.Equal(child, (int)(await c.Get("/Page/pagesearch?title=RD-CH"))["data"]!.Single()["id"]!);
        Assert.Equal("Aradığınız kriterlere uygun sayfa bulunamadı.", (string)(await c.Get("/Page/pagesearch?title=zz"))["message"]);
        var detail = (await c.Get($"/Page/detail?pageID={child}"))["data"]!;
        Assert.EndsWith("/rd-parent/rd-child", (string)detail["language"]!["url"]!);
        Assert.Equal("İçerik bulunamadı.", (string)(await c.Get("/Page/detail?pageID=9999"))["message"]);
        Assert.Equal("rd-child", (string)(await c.Get($"/Page/getbyid?id={child}"))["title"]!);
        // getbyid answers the page without a data wrapper, and an unknown id gets status 400
        // instead of a message.
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, (await c.GetAsync("/Page/getbyid?id=9999")).StatusCode);
    }

    [Fact]
    public async Task Pages_move_reorder_copy_edit_delete_and_recover()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("mv");
        var a = await c.Page(type, "mv-a");
        var b = await c.Page(type, "mv-b");
        // Moves b under a, which makes b a child of a.
        Assert.True((bool)(await c.Get($"/Page/move?pageID={b}&parentID={a}"))["success"]!);
        // A page cannot be its own parent.
        Assert.Equal("Kendi, kendinin üst sayfası olamaz!", (string)(await c.Get($"/Page/move?pageID={a}&parentID={a}"))["message"]);
        await c.Get($"/Page/updateorder?pageId={b}&order=5");
        Assert.Equal(5, (int)(await c.Get($"/Page/getbyid?id={b}"))["order"]!);

        // The new container is nested under the page's default container.
        await c.Post("/Container/addcontainer", new { pageId = b, parentId = (int)(await c.Containers(b)).Single()["id"]!, name = "Inner" });
        Assert.True((bool)(await c.Get($"/Page/copy?pageID={b}&parentID={a}&newTitle=mv-copy"))["success"]!);
        var copy = (await c.Get($"/Page/list?parentId={a}"))["data"]!.Single(p => (string)p["slug"]! == "mv-copy");
        var id = (int)copy["id"]!;
        var containers = await c.Containers(id);
        // The copy's containers are rebuilt with new ids, and Inner's parent points to the copy's
        // first container, not to the original one.
        Assert.Equal((int)containers[0]!["id"]!, (int)containers.Single(x => (string)x["name"]! == "Inner")["parentId"]!);
        Assert.Equal(2, (await c.Pcoms(id)).Single()["childComponents"]!.Count());

        // The edit body, with a meta tag and one language entry whose id is the page itself.
        object Edit(string slug, int parentId) => new { id, title = "mv-edited", slug, typeId = type, status = 1, parentId, extraMetaTag = "<meta>", languages = new[] { new { lang = "tr", id } } };
        // b is already under a with slug mv-b, so moving the copy there with that slug is refused.
        Assert.Equal("Sayfa slug'ı aynı yerde kullanılmaktadır.", (string)(await c.Post("/Page/edit", Edit("mv-b", a)))["message"]);
        var edited = (await c.Post("/Page/edit", Edit("mv-edited", 0)))["data"]!;
        // parentId 0 clears the parent to null, and the old slug is kept in paG_OldSlug.
        Assert.Equal(("mv-copy", null), ((string)edited["paG_OldSlug"]!, (int?)edited["paG_ParentID"]));

        await c.Get($"/Page/delete?pageID={id}");
        // A plain delete is soft: the page stays, with status -1.
        Assert.Equal(-1, (int)(await c.Get($"/Page/getbyid?id={id}"))["status"]!);
        await c.Get($"/Page/recoverpage?pageID={id}");
        var recovered = (await c.Get($"/Page/detail?pageID={id}"))["data"]!;
        // Recovering sets status back to 1 and keeps the meta tag and language from the edit.
        Assert.Equal((1, "<meta>", "tr"), ((int)recovered["status"]!, (string)recovered["extraMetaTag"]!, (string)recovered["languages"]![0]!["lang"]!));
        Assert.True((bool)(await c.Get($"/Page/delete?pageID={a}&isHardDelete=true"))["success"]!);
        // The hard delete of a also removed its child b, so b is not found.
        Assert.Equal("Sayfa bulunamadı.", (string)(await c.Get($"/Page/delete?pageID={b}"))["message"]);
        // b's page components are gone from the reference list too.
        Assert.DoesNotContain((await c.Get("/PageComponent/listforreferances"))["data"]!["data"]!, p => (int)p["pageID"]! == b);
    }

    [Fact]
    public async Task Pages_stay_out_of_their_own_subtree_and_edit_reads_dates_as_add_does()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("tr");
        var top = await c.Page(type, "tr-top");
        var sub = await c.Page(type, "tr-sub", await c.Page(type, "tr-mid", top));
        // Moving top under its own grandchild is refused.
        Assert.Equal("Kendi alt sayfası, üst sayfası olamaz!", (string)(await c.Get($"/Page/move?pageID={top}&parentID={sub}"))["message"]);
        object Edit(int parentId) => new { id = top, title = "tr-top", slug = "tr-top", typeId = type, status = 1, parentId, onlineDate = "05.03.2026", offlineDate = "20.04.2026", languages = new[] { new { lang = "tr", id = top } } };
        // The edit reports success even though it names top's grandchild as the parent.
        Assert.True((bool)(await c.Post("/Page/edit", Edit(sub)))["success"]!);
        await c.Get($"/Page/delete?pageID={top}");
        await c.Get($"/Page/recoverpage?pageID={top}");
        var read = await c.Get($"/Page/getbyid?id={top}");
        // After the edit and a delete and recover, top is active and has no parent. The dates read
        // back in the same day.month.year form the edit sent.
        Assert.Equal((1, null, "05.03.2026", "20.04.2026"), ((int)read["status"]!, (int?)read["parentId"], (string)read["onlineDate"]!, (string)read["offlineDate"]!));
    }

    [Fact]
    public async Task A_user_limited_by_page_claims_deletes_and_recovers_only_below_its_pages()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("lm");
        var top = await c.Page(type, "lm-top");
        var mine = await c.Page(type, "lm-mine", top);
        var sub = await c.Page(type, "lm-sub", mine);
        // The new user's pages claim is only the id of mine.
        await c.Post("/User/Add", new { name = "Lm", email = "lm@cms.local", password = "Limit123!", pages = $"{mine}" });
        var limited = await _factory.SignIn("lm@cms.local", "Limit123!");

        // A client that never signed in gets an "Unauthorized" message in the body.
        Assert.Equal("Unauthorized", (string)(await _factory.CreateClient().Get($"/Page/delete?pageID={sub}"))["message"]);
        // top is above the user's page, so the delete is refused.
        Assert.Equal("Sadece yetkiniz olan sayfalarda silme yapabilirsiniz.", (string)(await limited.Get($"/Page/delete?pageID={top}&isHardDelete=true"))["message"]);
        // sub is below mine, so the limited user may soft-delete and recover it.
        Assert.True((bool)(await limited.Get($"/Page/delete?pageID={sub}"))["success"]!);
        Assert.True((bool)(await limited.Get($"/Page/recoverpage?pageID={sub}"))["success"]!);
        await c.Get($"/Page/delete?pageID={top}");
        // top was deleted by the admin, and the limited user cannot recover it.
        Assert.False((bool)(await limited.Get($"/Page/recoverpage?pageID={top}"))["success"]!);
        Assert.Equal(-1, (int)(await c.Get($"/Page/getbyid?id={top}"))["status"]!);
    }

    [Fact]
    public async Task Page_components_add_create_edit_rename_reorder_convert_and_delete()
    {
        var c = await _factory.SignIn();
        // Row type 6 instead of the default dummy type. pc-text has type 2 and leaves showInList
        // null.
        var (hero, type) = await c.Template("pc", 6);
        var text = await c.Component("pc-text", 2, null);
        var page = await c.Page(type, "pc-page");
        // The component placed automatically when the page was added.
        var first = (int)(await c.Pcoms(page)).Single()["id"]!;
        var container = (int)(await c.Containers(page)).Single()["id"]!;
        var subs = (await c.Get($"/Component/getall?parentID={hero}"))["data"]!;
        // The sub-components in their order: title, then row.
        var (title, number) = ((int)subs[0]!["id"]!, (int)subs[1]!["id"]!);

        // containerId 0 lets the server choose, and it takes the page's only container.
        var added = (await c.Post("/PageComponent/add?userid=0", new
        {
            pageID = page, componentID = hero, order = 2, name = "pc-2", status = "1", containerId = 0, value = "main",
            childComponents = new[] { new { componentID = title, value = "Hello" }, new { componentID = number, value = "42" } }
        }))["data"]!;
        Assert.Equal(container, (int)added["containerId"]!);
        Assert.Equal("Hello", (string)added["childComponents"]![0]!["value"]);
        var id = (int)added["id"]!;
        // create places a component by its slug and answers it in data.data, with its two
        // sub-components.
        var created = (await c.Get($"/PageComponent/create?containerId={container}&pageId={page}&componentSlug=pc-text"))["data"]!["data"]!;
        Assert.Equal((text, 2), ((int)created["componentID"]!, created["childComponents"]!.Count()));
        Assert.Equal("Container not found", (string)(await c.Get($"/PageComponent/create?containerId=9999&pageId={page}&componentSlug=pc-text"))["message"]);

        var child = (int)added["childComponents"]![0]!["id"]!;
        // Builds an edit body for a page component. Its children use the same shape.
        object Pcom(int pcom, string value, params object[] children) =>
            new { id = pcom, pageID = page, status = "1", porder = 2, name = "pc-2", containerId = container, typeSlug = "text", value, childComponents = children };
        await c.Post("/PageComponent/edit?userid=0", Pcom(id, "main2", Pcom(child, "Hello2")));
        await c.Post("/PageComponent/editname?userid=0", new { id, pageID = page, componentName = "pc-renamed" });
        // The array order becomes the display order: created, then added, then first.
        await c.Post("/PageComponent/order?userid=0", new[] { (int)created["id"]!, id, first }.Select(p => new { id = p, pageID = page, containerId = container }));
        // Moving the row sub-component to order 1 puts it before the title, so the child values
        // swap places in the list below.
        Assert.True((bool)(await c.Post("/PageComponent/updateorder", new { id = (int)added["childComponents"]![1]!["id"]!, parentID = id, order = 1 }))["status"]!);

        var list = await c.Pcoms(page);
        Assert.Equal(new[] { "pc-text", "pc-renamed", "pc" }, list.Select(p => (string)p["name"]!));
        Assert.Equal(("main2", "Hello2", "42"), ((string)list[1]!["value"]!, (string)list[1]!["childComponents"]![1]!["value"]!, (string)list[1]!["childComponents"]![0]!["value"]!));
        // A component of type 2 is reported with typeSlug "editor".
        Assert.Equal(("editor", 2), ((string)list[0]!["typeSlug"]!, list[0]!["childComponents"]!.Count()));
        // Reference names are "{page slug} : {page component name}".
        Assert.Contains((await c.Get("/PageComponent/listforreferances"))["data"]!["data"]!, r => (string)r["name"]! == "pc-page : pc-renamed");

        // Answers a bare JSON array of the ids of the pages it changed, without the usual wrapper.
        var converted = JToken.Parse(await c.GetStringAsync($"/PageComponent/ConvertComponentToReferance?orginalCompID={text}&referansCompSlug=pc&referansPcomId={first}"));
        Assert.Equal(new[] { page }, converted.Values<int>());
        // The conversion adds one page component, going from three to four.
        Assert.Equal(4, (await c.Pcoms(page)).Count());
        Assert.Equal("Referans Pcom Bulunamadı!", (string)JToken.Parse(await c.GetStringAsync($"/PageComponent/ConvertComponentToReferance?orginalCompID={text}&referansCompSlug=pc&referansPcomId=9999"))["message"]);

        Assert.True((bool)(await c.Get($"/PageComponent/delete?containerId={container}&pageComponentID={id}"))["success"]!);
        // A second delete of the same page component gets the not-found message.
        Assert.Equal("Bileşen bulunamadı", (string)(await c.Get($"/PageComponent/delete?containerId={container}&pageComponentID={id}"))["message"]);
        Assert.Equal(3, (await c.Pcoms(page)).Count());
    }

    [Fact]
    public async Task Update_order_needs_a_sign_in_and_clears_the_pages_container_list()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("uo");
        var page = await c.Page(type, "uo-page");
        var main = (await c.Pcoms(page)).Single();
        var row = (int)main["childComponents"]![1]!["id"]!;
        // Moves the row sub-component of the page's only page component.
        object Move(int order) => new { id = row, parentID = (int)main["id"]!, order };

        Assert.Equal("Unauthorized", (string)(await _factory.CreateClient().Post("/PageComponent/updateorder", Move(1)))["message"]);
        // The refused move leaves the order as it was.
        Assert.Equal(new[] { "uo-title", "uo-row" }, (await c.Pcoms(page)).Single()["childComponents"]!.Select(p => (string)p["name"]!));

        // Listing the containers fills the cache entry containerlist_{page}.
        await c.Containers(page);
        Assert.True((bool)(await c.Post("/PageComponent/updateorder", Move(5)))["status"]!);
        // An accepted move removes that cache entry.
        Assert.False(_factory.Services.GetRequiredService<IMemoryCache>().TryGetValue($"containerlist_{page}", out _));
    }

    [Fact]
    public async Task Components_are_created_edited_listed_copied_and_deleted()
    {
        var c = await _factory.SignIn();
        // ref_comp must be among the component types.
        Assert.Contains((await c.Get("/ComponentType/getall"))["data"]!, t => (string)t["slug"]! == "ref_comp");
        var (com, type) = await c.Template("cm");
        var subs = (await c.Get($"/Component/getall?parentID={com}"))["data"]!;
        Assert.Equal(new[] { "cm-title", "cm-row" }, subs.Select(s => (string)s["name"]!));

        // properties is a nested object and reads back as one.
        await c.Post("/Component/edit", new { componentDto = new { id = com, name = "cm-edited", slug = "cm", typeId = 1, status = 1, showInList = true, properties = new { description = "d" } } });
        var read = (await c.Get($"/Component/getbyid?id={com}"))["data"]!;
        Assert.Equal(("cm-edited", "d"), ((string)read["name"]!, (string)read["properties"]!["description"]!));
        Assert.Contains((await c.Get("/Component/getall?parentID=0"))["data"]!, x => (int)x["id"]! == com);
        // The dummy endpoint lists only sub-components of the dummy type, which Template gives the
        // row by default.
        var dummy = (await c.Get($"/PageComponent/dummy?componentID={com}"))["data"]!["data"]!.Single();
        Assert.Equal(("cm-row", "dummy"), ((string)dummy["name"]!, (string)dummy["typeSlug"]!));

        var copy = (await c.Get($"/Component/copy?componentID={com}"))["data"]!;
        var copyId = (int)copy["id"]!;
        // The copy's name gets " - Kopya", and its slug gets the new id as a suffix.
        Assert.Equal(("cm-edited - Kopya", $"cm-{copyId}"), ((string)copy["name"]!, (string)copy["slug"]!));
        // The sub-components are copied with it.
        Assert.Equal(2, (await c.Get($"/Component/getall?parentID={copyId}"))["data"]!.Count());

        await c.Page(type, "cm-page");
        // The component is placed on a page through its type, so its delete is refused. The unused
        // copy deletes.
        Assert.Equal("Bileşen sayfalarda kullanıldığı için silinemez", (string)(await c.Get($"/Component/delete?componentID={com}"))["message"]);
        Assert.True((bool)(await c.Get($"/Component/delete?componentID={copyId}"))["success"]!);
        Assert.Equal("Bileşen bulunamadı", (string)(await c.Get($"/Component/getbyid?id={copyId}"))["message"]);
    }

    [Fact]
    public async Task Containers_are_added_listed_reordered_edited_and_deleted()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("cn");
        var page = await c.Page(type, "cn-page");
        var main = (int)(await c.Containers(page)).Single()["id"]!;
        var side = (await c.Post("/Container/addcontainer", new { pageId = page, name = "Side Bar", css = "side" }))["data"]!;
        // The slug is the name lowercased with hyphens, and the order follows the default
        // container.
        Assert.Equal(("side-bar", 2), ((string)side["slug"]!, (int)side["order"]!));
        // status 0 keeps Footer out of the plain list. It shows only when passives are included.
        var footer = (int)(await c.Post("/Container/addcontainer", new { pageId = page, name = "Footer", status = 0 }))["data"]!["id"]!;
        Assert.Equal(2, (await c.Containers(page)).Count());
        Assert.Equal(3, (await c.Containers(page, true)).Count());

        // The order is sent in the query with no body. Order 0 moves Side Bar before the default
        // container.
        await c.PostAsync($"/Container/updatecontainerorder?containerId={(int)side["id"]!}&order=0", null);
        // The edit renames Footer, makes it active and gives it order 9, so it lists last.
        await c.Post("/Container/editcontainer", new { id = footer, pageId = page, name = "Footer 2", order = 9, status = 1 });
        Assert.Equal(new[] { "Side Bar", "Default Container", "Footer 2" }, (await c.Containers(page)).Select(x => (string)x["name"]!));

        // The default container holds the type's component, so it cannot be deleted.
        Assert.Equal("İçinde bileşen olan container silinemez", (string)(await c.Get($"/Container/deletecontainer?containerId={main}"))["message"]);
        Assert.True((bool)(await c.Get($"/Container/deletecontainer?containerId={footer}"))["success"]!);
        Assert.Equal("Container bulunamadı", (string)(await c.Get($"/Container/deletecontainer?containerId={footer}"))["message"]);
    }

    [Fact]
    public async Task Container_list_is_cached_under_the_key_page_component_changes_clear()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("ca");
        var page = await c.Page(type, "ca-page");
        var container = (int)(await c.Containers(page)).Single()["id"]!;
        using var scope = _factory.Services.CreateScope();
        // The container is added through the service directly, so the cached list for the page is
        // not dropped.
        scope.ServiceProvider.GetRequiredService<IContainerService>().Add(new Container { CON_PageID = page, CON_Name = "Direct", CON_Status = 1, CON_Order = 2 });

        // The cached list is still served, and it lacks the new container.
        Assert.Single(await c.Containers(page));
        Assert.True(scope.ServiceProvider.GetRequiredService<IMemoryCache>().TryGetValue($"containerlist_{page}", out _));
        // Creating a page component drops the cache entry, so the next list reads both containers.
        await c.Get($"/PageComponent/create?containerId={container}&pageId={page}&componentSlug=ca");
        Assert.Equal(2, (await c.Containers(page)).Count());
    }

    [Fact]
    public async Task Menus_with_submenus_are_created_listed_copied_edited_and_deleted()
    {
        var c = await _factory.SignIn();
        // Sends the menu as form fields with a MenuDto prefix. An empty ParentId makes a top-level
        // menu.
        async Task<int> Menu(string title, object parent) =>
            (int)(await c.Form("/Menu/create", ("MenuDto.Title", title), ("MenuDto.Order", 1), ("MenuDto.Status", 1), ("MenuDto.ParentId", parent)))["data"]!["id"]!;
        var root = await Menu("mn-root", "");
        var products = await Menu("mn-products", root);
        await Menu("mn-phones", products);

        // getall with no parent answers whole trees, with children nested in subMenus.
        var tree = (await c.Get("/Menu/getall"))["data"]!.Single(m => (int)m["id"]! == root);
        Assert.Equal("mn-phones", (string)tree["subMenus"]![0]!["subMenus"]![0]!["title"]!);
        // With parentId it answers only the direct children.
        Assert.Equal(products, (int)(await c.Get($"/Menu/getall?parentId={root}"))["data"]!.Single()["id"]!);

        var copy = (await c.Get($"/Menu/copy?menuId={root}"))["data"]!;
        Assert.NotEqual(root, (int)copy["id"]!);
        // The copy gets a new id and carries the whole subtree with it.
        Assert.Equal("mn-phones", (string)(await c.Get($"/Menu/getbyid?id={(int)copy["id"]!}"))["data"]!["subMenus"]![0]!["subMenus"]![0]!["title"]!);

        var edited = await c.Form("/Menu/update", ("MenuDto.Id", products), ("MenuDto.Title", "mn-goods"), ("MenuDto.Order", 2), ("MenuDto.ParentId", root), ("MenuDto.Image", "null"));
        // The literal text "null" for Image is stored as a null image.
        Assert.Equal(("mn-goods", null), ((string)edited["data"]!["title"]!, (string)edited["data"]!["image"]));

        Assert.True((bool)(await c.Get($"/Menu/delete?menuId={root}"))["success"]!);
        // Deleting the root also deleted its children, so products is not found.
        Assert.Equal("Menu bulunamadı", (string)(await c.Get($"/Menu/delete?menuId={products}"))["message"]);
        // The copied tree is separate and keeps its one child.
        Assert.Single((await c.Get($"/Menu/getall?parentId={(int)copy["id"]!}"))["data"]!);
    }

    [Fact]
    public async Task Clear_cache_asks_the_site_to_drop_the_pages_url()
    {
        var c = await _factory.SignIn();
        var (_, type) = await c.Template("cc");
        var page = await c.Page(type, "cc-page");
        // The endpoint takes DELETE, and its message names the page's slug.
        var cleared = JObject.Parse(await (await c.DeleteAsync($"/Page/clear-cache?pageId={page}")).Content.ReadAsStringAsync());
        Assert.Equal("Cache cleared: cc-page", (string)cleared["message"]);
        var missing = JObject.Parse(await (await c.DeleteAsync("/Page/clear-cache?pageId=9999")).Content.ReadAsStringAsync());
        Assert.Equal((false, "Sayfa bulunamadı"), ((bool)missing["success"]!, (string)missing["message"]!));
    }
}
