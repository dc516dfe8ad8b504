/*
 * Tests that drive the analysis-component endpoints over HTTP and read the results back through
 * GetStreamAnalysisByComponentId and Component/GetChartData. The test classes share one
 * BackendFactory, so tests see each other's components. Because of that, they check relative order
 * or single items rather than whole lists. The Details and Data helpers turn each check into a
 * comparison of JSON or of a short string.
 */
using System.Net;
using Dashboard.Backend.Domain;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

/// <summary>
/// xUnit builds one BackendFactory for all tests of this class, so components created by one test
/// stay in the shared Sales stream for the others.
/// </summary>
public class AnalysisComponentTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    readonly HttpClient _client = factory.CreateClient();

    /// <summary>
    /// The id is taken as object so that both a Guid and a JToken read from a reply can be put into
    /// the URL.
    /// </summary>
    Task<JToken> Details(object id) => _client.Call($"AnalysisComponent/GetStreamAnalysisByComponentId/{id}");

    /// <summary>
    /// Asks for the chart data through the common control with an empty filter body. Each row
    /// becomes "element1:element3", and the rows are joined with spaces. For example, the
    /// unfiltered Sales component gives "East:7.5 North:30 South:20".
    /// </summary>
    async Task<string> Data(object id) => string.Join(" ", (await _client.Call(
        $"Component/GetChartData?componentId={id}&controlId={StaticData.DashboardCommonControlId}", new object[0]))["componentQuery"].Select(r => $"{r[1]}:{r[3]}"));

    [Fact]
    public async Task CreateAnalysisComponent_adds_a_chart_of_the_given_type_to_the_stream()
    {
        var stream = await _client.SalesStream();
        var made = await _client.Call("AnalysisComponent/CreateAnalysisComponent", new { DynamicStreamId = stream, NameEn = "Made", NameAr = "Made ar", ChartType = 8 });
        Assert.Equal(("Made", "Made ar", 8), ((string)made["nameEn"], (string)made["nameAr"], (int)made["chartType"]));
        var details = await Details(made["id"]);
        Assert.Equal((stream, 8), ((Guid)details["dynamicStreamId"], (int)details["chartType"]));
    }

    [Fact]
    public async Task DuplicateAnalysisComponent_copies_the_settings_under_new_names()
    {
        var original = await _client.SalesComponent("Original");
        var copy = await _client.Call("AnalysisComponent/DuplicateAnalysisComponent", new { NameEn = "Copy", NameAr = "Copy ar", ComponentId = original });
        Assert.NotEqual(original, (Guid)copy["id"]);
        // Each details object is fetched once. The names and id are then stripped in place, so the
        // remaining properties are only the copied settings.
        var (from, to) = ((JObject)await Details(original), (JObject)await Details(copy["id"]));
        Assert.Equal(("Copy", "Copy ar"), ((string)to["nameEn"], (string)to["nameAr"]));
        foreach (var name in new[] { "id", "nameEn", "nameAr" }) { from.Remove(name); to.Remove(name); }
        Assert.Equal(from, to, JToken.EqualityComparer);
        Assert.Equal(await Data(original), await Data(copy["id"]));
    }

    [Theory]
    [InlineData("", "known")]   // a name is missing
    [InlineData("Copy", "")]    // no component is chosen
    [InlineData("Copy", "new")] // the component does not exist
    public async Task DuplicateAnalysisComponent_refuses_a_missing_name_or_component(string name, string component)
    {
        // "known" makes a real component, "new" a random Guid with no component behind it, and
        // anything else sends Guid.Empty. All three must end in a 500 reply.
        var id = component switch { "known" => await _client.SalesComponent("Source"), "new" => Guid.NewGuid(), _ => Guid.Empty };
        await _client.Call("AnalysisComponent/DuplicateAnalysisComponent", new { NameEn = name, NameAr = "ar", ComponentId = id }, HttpStatusCode.InternalServerError);
    }

    [Fact]
    public async Task UpdateAnalysisComponent_stores_the_settings_and_GetStreamAnalysisByComponentId_gives_them_back()
    {
        var id = await _client.SalesComponent("Before");
        var details = (JObject)await Details(id);
        // The stream's first date dimension is used as the second x axis, so the stored value
        // refers to a column that exists.
        var date = (await _client.Call($"Stream/GetStreamDetails/{details["dynamicStreamId"]}"))["dateDimensions"][0]["id"];
        var changes = JObject.FromObject(new
        {
            nameEn = "After", nameAr = "After ar", chartType = 3, secondXAxisId = date, dateGrouping = 4, measureCalculation = 2, limitResultMode = 1,
            limitResultOperation = 2, limitRowCount = 5, filterCondition = "Amount > 1", filterConditionJson = "{}", title = "T", subtitle = "S",
            colors = new[] { "#fff" }, streamFilters = new[] { new { id = $"{Guid.NewGuid()}", values = new[] { "2024-01-01" }, selectKeyValue = (object)null, type = 8,
                isOnTheRunFilter = false, onTheRunColumnName = (string)null, onTheRunColumnType = 0 } }
        });
        // Merge overwrites only the changed properties, so the update request carries every other
        // field exactly as it was read.
        details.Merge(changes);
        Assert.Equal("After", (string)(await _client.Call("AnalysisComponent/UpdateAnalysisComponent", details))["nameEn"]);
        var stored = await Details(id);
        // Each changed property must come back deep-equal; the failure message shows what was
        // stored instead.
        foreach (var change in changes.Properties())
            Assert.True(JToken.DeepEquals(change.Value, stored[change.Name]), $"{change.Name}: {stored[change.Name]}");
    }

    [Fact]
    public async Task GetStreamAnalysisByComponentId_clears_the_components_where_and_refuses_an_unknown_id()
    {
        var id = await _client.SalesComponent("Narrowed");
        var details = (JObject)await Details(id);
        // The where text is saved through a normal update, and the next data call is narrowed to
        // North only (10 + 20 = 30).
        details["where"] = "Region = 'North'";
        await _client.Call("AnalysisComponent/UpdateAnalysisComponent", details);
        Assert.Equal("North:30", await Data(id));
        // This read is not just a check. Fetching the details clears the stored where, so the data
        // afterwards has all three regions again. Moving or removing this call changes the
        // expected result on the next line.
        await Details(id);
        Assert.Equal("East:7.5 North:30 South:20", await Data(id));
        await _client.Call($"AnalysisComponent/GetStreamAnalysisByComponentId/{Guid.NewGuid()}", status: HttpStatusCode.InternalServerError);
    }

    [Fact]
    public async Task GetStreamAnalysisByStreamId_lists_the_streams_components_newest_first()
    {
        // "Older" is created first. IndexOf(newer) >= 0 is checked because a missing item would
        // give -1, which would pass the order comparison.
        var (older, newer) = (await _client.SalesComponent("Older"), await _client.SalesComponent("Newer"));
        var listed = (await _client.Call($"AnalysisComponent/GetStreamAnalysisByStreamId/{await _client.SalesStream()}")).Select(c => (Guid)c["id"]).ToList();
        Assert.True(listed.IndexOf(newer) >= 0 && listed.IndexOf(newer) < listed.IndexOf(older));
        // An unknown stream id gives an empty list, not an error.
        Assert.Empty(await _client.Call($"AnalysisComponent/GetStreamAnalysisByStreamId/{Guid.NewGuid()}"));
    }

    [Fact]
    public async Task DeleteAnalysisComponent_takes_the_component_off_its_stream_and_reports_an_unknown_one()
    {
        var id = await _client.SalesComponent("Deleted");
        // The id is sent as the whole request body, and the reply's isSuccess tells whether a
        // component was removed.
        Assert.True((bool)(await _client.Call("AnalysisComponent/DeleteAnalysisComponent", id))["isSuccess"]);
        Assert.DoesNotContain(await _client.Call($"AnalysisComponent/GetStreamAnalysisByStreamId/{await _client.SalesStream()}"), c => (Guid)c["id"] == id);
        // A second delete of an id that never existed reports isSuccess false rather than failing
        // with an error status.
        Assert.False((bool)(await _client.Call("AnalysisComponent/DeleteAnalysisComponent", Guid.NewGuid()))["isSuccess"]);
    }

    [Fact]
    public async Task GetAnalysisControlByComponentId_wraps_the_component_in_its_control()
    {
        var id = await _client.SalesComponent("Wrapped");
        var control = await _client.Call($"AnalysisComponent/GetAnalysisControlByComponentId/{id}");
        // The control is the shared dashboard control, and the component is its only entry, with
        // full width and the Sales axis labels (Region and Amount, no second axis).
        Assert.Equal(StaticData.DashboardCommonControlId, (Guid)control["id"]);
        var component = Assert.Single(control["componentList"]);
        Assert.Equal((id, "col-12", "Region", "", "Amount"), ((Guid)component["id"], (string)component["componentWidth"],
            (string)component["firstXAxisLabel"], (string)component["secondXAxisLabel"], (string)component["yAxisLabel"]));
    }
}
