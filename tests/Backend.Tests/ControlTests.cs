/*
 * Exercises the control and saved-filter endpoints over HTTP against the host from BackendFactory.
 * Every test in the class shares one fixture and its data. Most tests first call Board, which
 * finds or creates a dashboard named Board holding a Sales component, and then maps the Sales
 * stream's filter ids by English name; later steps look filters up in that map. The saved-filter
 * tests instead sign in as fresh random users through As, so each test sees only the saved filters
 * of the users it made.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using System.Text;
using Dashboard.Backend.Domain;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

public class ControlTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    /// <summary>
    /// One client for the whole test instance; it carries no authorization header, so any test that
    /// needs a user goes through As.
    /// </summary>
    readonly HttpClient _client = factory.CreateClient();

    /// <summary>The dashboard "Board" holding the Sales component, made on first use, and the stream's filter ids by name.</summary>
    async Task<(Guid Board, Dictionary<string, Guid> Filters)> Board()
    {
        // Looks the dashboard up by its English name first, so Board can be called from every test
        // and still makes the dashboard only once; when it is absent, a component is made and then
        // a dashboard holding it.
        var board = (await _client.Call("Dashboard/GetUserDashboards")).FirstOrDefault(d => (string)d["nameEn"] == "Board") is JToken b
            ? (Guid)b["id"] : await _client.Dashboard("Board", await _client.SalesComponent("Sales by region"));
        var filters = await _client.StreamFilters(await _client.SalesStream());
        // Date and multi-select filters are merged into one name-to-id map. ToDictionary throws if
        // two filters share an English name; From SaleDate and To SaleDate are distinct names, so
        // both enter.
        return (board, filters["dateFilters"].Concat(filters["multiSelectFilters"]).ToDictionary(f => (string)f["nameEn"], f => (Guid)f["id"]));
    }

    [Fact]
    public async Task GetControlComponentsFilters_gives_the_dashboard_components_and_their_filters()
    {
        var (board, filters) = await Board();
        var result = await _client.Call($"Control/GetControlComponentsFilters?Id={board}");
        var component = Assert.Single(result["controlComponents"]["componentList"]);
        Assert.Equal("Sales by region", (string)component["name"]);
        Assert.Equal(2, (int)component["chartTypeID"]);
        // The component filters must be exactly the stream's date and multi-select filters. Both
        // sides are sorted, so the order of the reply does not matter.
        Assert.Equal(filters.Values.Order(), result["componentFilters"].Select(f => (Guid)f["id"]).Order());
        var from = result["componentFilters"].Single(f => (Guid)f["id"] == filters["From SaleDate"]);
        // The From filter has dateType 1, and its Arabic title is checked in the same tuple.
        Assert.Equal((1, "من SaleDate"), ((int)from["dateType"], (string)from["titleAr"]));
    }

    [Fact]
    public async Task GetFilter_gives_one_filter_with_its_values()
    {
        var (board, filters) = await Board();
        var filter = await _client.Call($"Control/GetFilter?ControlID={board}&FilterID={filters["Region"]}");
        Assert.Equal("Region", (string)filter["title"]);
        // Each value row is read at index 1, so the second entry of each row holds the Region
        // text; the three regions are expected in this order.
        Assert.Equal(["East", "North", "South"], filter["values"].Select(row => (string)row[1]));
    }

    [Fact]
    public async Task GetControlFiltersData_gives_the_filters_asked_for_with_their_values()
    {
        var (board, filters) = await Board();
        // The control id goes in the query string and the filter ids go in the POST body.
        var result = await _client.Call($"Control/GetControlFiltersData?ControlID={board}", new[] { filters["Region"], filters["To SaleDate"] });
        Assert.Equal(2, result.Count());
        Assert.Equal(3, result.Single(f => (Guid)f["id"] == filters["Region"])["values"].Count());
        // The expected text is today's DateTime.Now in the current culture with the dd-MMM-yyyy
        // format, so it matches only when the reply is made on the same day.
        Assert.Equal(DateTime.Now.ToString("dd-MMM-yyyy"), (string)result.Single(f => (Guid)f["id"] == filters["To SaleDate"])["values"][0][0]);
    }

    [Fact]
    public async Task GetFilter_and_GetControlFiltersData_answer_nothing_for_a_filter_or_control_not_found()
    {
        var (board, filters) = await Board();
        // A random filter id on the real board, and then the Region filter asked of the common
        // control instead of the board, both give 204 with no body.
        await _client.Call($"Control/GetFilter?ControlID={board}&FilterID={Guid.NewGuid()}", status: HttpStatusCode.NoContent);
        await _client.Call($"Control/GetFilter?ControlID={StaticData.DashboardCommonControlId}&FilterID={filters["Region"]}", status: HttpStatusCode.NoContent);
        // The third argument of Call is the expected status, here for an unknown control id.
        await _client.Call($"Control/GetControlFiltersData?ControlID={Guid.NewGuid()}", new[] { filters["Region"] }, HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task GetControlFiltersData_gives_no_date_for_a_date_filter_with_neither_a_date_type_nor_default_days()
    {
        await Board(); // made first, and the filter deleted at the end, so that the board keeps the stream's own filters
        // FilterType 8 with DateFilterType 0 and no DefaultSubtractDays makes a date filter with
        // neither a date type nor default days.
        var filter = new { FilterType = 8, DynamicStreamId = await _client.SalesStream(), NameEn = "Any date", NameAr = "Any date ar", IsActive = true, ColumnName = "SaleDate", DateFilterCondition = 3, DateFilterType = 0 };
        var id = (Guid)(await _client.Call("Filter/CreateFilter", filter))["guid"];
        var dated = await _client.Dashboard("Dated", await _client.SalesComponent("Dated"));
        // The values list must be empty. The finally block deletes the filter even when the
        // assertion fails, so later tests see the stream's filters unchanged.
        try { Assert.Empty(Assert.Single(await _client.Call($"Control/GetControlFiltersData?ControlID={dated}", new[] { id }))["values"]); }
        finally { await _client.Call("Filter/DeleteFilter", id); }
    }

    /// <summary>A client signed in as the user: a bearer token whose name is the user's GUID.</summary>
    HttpClient As(Guid user)
    {
        // Reads TokenOptions from the host's own configuration, so the token uses the same key,
        // issuer and audience the host was built with.
        var options = factory.Services.GetRequiredService<IConfiguration>().GetSection("TokenOptions");
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(options["SecurityKey"]));
        // The only claim is the user's GUID as ClaimTypes.Name. The token is valid from now for
        // one hour and is signed with HMAC-SHA512 over the UTF-8 bytes of the key.
        var token = new JwtSecurityToken(options["Issuer"], options["Audience"], [new Claim(ClaimTypes.Name, user.ToString())],
            DateTime.Now, DateTime.Now.AddHours(1), new SigningCredentials(key, SecurityAlgorithms.HmacSha512));
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new("Bearer", new JwtSecurityTokenHandler().WriteToken(token));
        return client;
    }

    /// <summary>
    /// Every saved filter targets the common control with the same rule text, so the cases differ
    /// only by name, advanced flag and privacy.
    /// </summary>
    static object Saved(string name, bool advanced, bool isPrivate) =>
        new { ControlId = StaticData.DashboardCommonControlId, FilterName = name, FilterRules = "{\"Region\":\"North\"}", IsAdvancedFilter = advanced, IsPrivate = isPrivate };

    /// <summary>
    /// The names one client can see for one kind, simple or advanced, sorted so the assertions do
    /// not depend on the order of the reply.
    /// </summary>
    static async Task<string[]> Names(HttpClient client, bool advanced) =>
        (await client.Call($"SavedFilter/GetSavedFilter/{StaticData.DashboardCommonControlId}/{advanced}")).Select(f => (string)f["filterName"]).Order().ToArray();

    [Fact]
    public async Task NewSavedFilter_saves_and_GetSavedFilter_lists_the_public_and_own_filters_of_the_kind_asked()
    {
        HttpClient owner = As(Guid.NewGuid()), other = As(Guid.NewGuid());
        // The reply gives back the stored rule text unchanged.
        var saved = await owner.Call("SavedFilter/NewSavedFilter", Saved("Mine", false, true));
        Assert.Equal("{\"Region\":\"North\"}", (string)saved["filterRules"]);
        await owner.Call("SavedFilter/NewSavedFilter", Saved("Shared", false, false));
        await owner.Call("SavedFilter/NewSavedFilter", Saved("Advanced", true, false));
        // Another user saving a private filter named Shared gets 500, and nothing of that filter
        // appears in the lists below.
        await other.Call("SavedFilter/NewSavedFilter", Saved("Shared", false, true), HttpStatusCode.InternalServerError);

        // The owner sees its own private filter and the public one; the other user sees only the
        // public one, and the advanced list is kept apart.
        Assert.Equal(["Mine", "Shared"], await Names(owner, false));
        Assert.Equal(["Shared"], await Names(other, false));
        Assert.Equal(["Advanced"], await Names(other, true));
    }

    [Fact]
    public async Task DeleteSavedFilter_deletes_only_a_filter_of_the_caller()
    {
        HttpClient owner = As(Guid.NewGuid()), other = As(Guid.NewGuid());
        var id = (await owner.Call("SavedFilter/NewSavedFilter", Saved("Old", true, false)))["filterId"];
        // A user other than the owner gets 500, and the filter survives, as the next line checks.
        await other.Call("SavedFilter/DeleteSavedFilter", new { Guid = id }, HttpStatusCode.InternalServerError);
        Assert.Contains("Old", await Names(owner, true));
        // Delete takes the id wrapped in an object with a Guid property.
        await owner.Call("SavedFilter/DeleteSavedFilter", new { Guid = id });
        Assert.DoesNotContain("Old", await Names(owner, true));
    }
}
