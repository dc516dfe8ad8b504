/*
 * Holds DashboardApi, the HTTP helpers that the filter, control and dashboard tests use, and the
 * filter tests themselves. Call gets or posts under /dashboardApi, checks the status and parses
 * the JSON. SalesStream, SalesComponent and Dashboard build on Call, each finding or making what
 * the next one needs, so a test that asks for a dashboard gets the stream and component made along
 * the way. FilterTests covers filter create, update and delete through the API. It also runs
 * filters straight through IFilterResolver from a DI scope and checks the SQL condition text built
 * for SQL Server and Oracle.
 */
using System.Net;
using System.Text;
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Filters;
using Dashboard.Dto.Filters.AdvancedFilters;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

/// <summary>Calls of the dashboard API shared by the filter, control and dashboard tests.</summary>
static class DashboardApi
{
    /// <summary>GET without a body, POST with one; the reply must have the given status.</summary>
    public static async Task<JToken> Call(this HttpClient client, string action, object body = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        // A null body selects GET. Any other body is serialized with Newtonsoft.Json and sent as a
        // JSON POST.
        var response = body == null ? await client.GetAsync("/dashboardApi/" + action)
            : await client.PostAsync("/dashboardApi/" + action, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        Assert.Equal(status, response.StatusCode);
        var text = await response.Content.ReadAsStringAsync();
        // Only an OK reply with text is parsed. Any other expected status, or an empty body,
        // yields null, so callers must not index the result in those cases.
        return status == HttpStatusCode.OK && text != "" ? JToken.Parse(text) : null;
    }

    /// <summary>The stream over Sales (measure Amount, dimension Region, date SaleDate), made on first use.</summary>
    public static async Task<Guid> SalesStream(this HttpClient client)
    {
        // Returns the id of the first listed stream when any exists; only an empty list leads to
        // creating a stream.
        if ((await client.Call("Stream/GetStreams")).FirstOrDefault() is JToken stream) return (Guid)stream["id"];
        // The new stream uses the first data source listed.
        var source = (await client.Call("Stream/GetDataSources"))[0]["id"];
        // Builds one column entry whose description column is the column itself. The types follow
        // the column lists elsewhere: 1 for text, 2 for number, 3 for date.
        object Column(string name, int type) => new { DisplayNameEn = name, DisplayNameAr = name, ColumnName = name, ColumnType = type, DescriptionColumnName = name, DescriptionColumnType = type };
        return (Guid)(await client.Call("Stream/CreateStream", new
        {
            DataSourceId = source, TableName = "Sales", TableShortName = "S", StreamNameEn = "Sales", StreamNameAr = "Sales ar",
            Measures = new[] { Column("Amount", 2) }, Dimensions = new[] { Column("Region", 1) }, DateDimensions = new[] { Column("SaleDate", 3) }
        }))["id"];
    }

    /// <summary>An analysis component on the Sales stream: a column chart of the sum of Amount by Region.</summary>
    public static async Task<Guid> SalesComponent(this HttpClient client, string name)
    {
        var stream = await client.SalesStream();
        // The stream's details supply the ids of its first dimension and first measure for the
        // chart axes.
        var columns = await client.Call($"Stream/GetStreamDetails/{stream}");
        // Creation takes only the basic fields. The axes and the measure calculation are set by
        // the update that follows, which needs the new id.
        var id = (await client.Call("AnalysisComponent/CreateAnalysisComponent", new { DynamicStreamId = stream, NameEn = name, NameAr = name + " ar", ChartType = 2 }))["id"];
        await client.Call("AnalysisComponent/UpdateAnalysisComponent", new
        {
            Id = id, DynamicStreamId = stream, NameEn = name, NameAr = name + " ar", ChartType = 2, MeasureCalculation = 3,
            FirstXAxisId = columns["dimensions"][0]["id"], YAxisId = columns["measures"][0]["id"], Colors = new string[0], StreamFilters = new object[0]
        });
        return (Guid)id;
    }

    /// <summary>A dashboard made with the component on the common control; its id is read back from GetUserDashboards.</summary>
    public static async Task<Guid> Dashboard(this HttpClient client, string name, Guid component)
    {
        // The create reply is not used; the id is found by English name, so Single throws if two
        // dashboards share that name.
        await client.Call("Dashboard/CreateDashBoardWithComponent", new { DashboardNameEn = name, DashboardNameAr = name + " ar", ComponentId = component, ControlId = StaticData.DashboardCommonControlId, SwitchConfiguration = "" });
        return (Guid)(await client.Call("Dashboard/GetUserDashboards")).Single(d => (string)d["nameEn"] == name)["id"];
    }

    /// <summary>
    /// Passing data as true asks for the filter values too; the flag is written into the path.
    /// </summary>
    public static Task<JToken> StreamFilters(this HttpClient client, Guid stream, bool data = false) =>
        client.Call($"Filter/GetFiltersByDynamicStreamId/{stream}/{data}");
}

public class FilterTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    readonly HttpClient _client = factory.CreateClient();

    /// <summary>
    /// Adds the stream, the names and the active flag to the given fields, then returns the id from
    /// the guid property of the reply.
    /// </summary>
    async Task<Guid> Create(object fields, string name)
    {
        var filter = JObject.FromObject(fields);
        filter["DynamicStreamId"] = await _client.SalesStream();
        filter["NameEn"] = name;
        filter["NameAr"] = name + " ar";
        filter["IsActive"] = true;
        return (Guid)(await _client.Call("Filter/CreateFilter", filter))["guid"];
    }

    [Fact]
    public async Task GetFiltersByDynamicStreamId_gives_the_stream_filters_and_on_request_the_values()
    {
        var stream = await _client.SalesStream();
        var filters = await _client.StreamFilters(stream);
        // Creating the stream made a From and a To filter for its date column, with date filter
        // types 1 and 2.
        Assert.Contains(filters["dateFilters"], f => (string)f["nameEn"] == "From SaleDate" && (int)f["dateFilterType"] == 1);
        Assert.Contains(filters["dateFilters"], f => (string)f["nameEn"] == "To SaleDate" && (int)f["dateFilterType"] == 2);
        // Without the data flag, values come back as JSON null rather than as an empty list.
        Assert.Equal(JTokenType.Null, filters["multiSelectFilters"].Single(f => (string)f["nameEn"] == "Region")["values"].Type);

        var region = (await _client.StreamFilters(stream, true))["multiSelectFilters"].Single(f => (string)f["nameEn"] == "Region");
        Assert.Equal(["East", "North", "South"], region["values"].Select(v => (string)v["value"]));
    }

    /// <summary>
    /// Each case pairs the list that the stream's filters are grouped under with the fields of one
    /// filter type: 7 for text, 8 for date, 9 for multi-select.
    /// </summary>
    public static TheoryData<string, object> NewFilters => new()
    {
        { "textFilters", new { FilterType = 7, ColumnName = "Region", ColumnType = 1 } },
        { "dateFilters", new { FilterType = 8, ColumnName = "SaleDate", DateFilterCondition = 3, DateFilterType = 1, DefaultSubtractDays = 30 } },
        { "multiSelectFilters", new { FilterType = 9, SourceColumnId = "Amount", SourceColumnValue = "Region", TargetColumnId = "Amount", TargetColumnValue = "Region", IdTargetColumnType = 2, ValueTargetColumnType = 1 } },
    };

    [Theory, MemberData(nameof(NewFilters))]
    public async Task CreateFilter_and_UpdateFilter_store_each_filter_type(string list, object fields)
    {
        var id = await Create(fields, list);
        var update = JObject.FromObject(fields);
        // Merge lays the id, the new names and an inactive flag over the original fields, so the
        // update still carries every field specific to the type.
        update.Merge(JObject.FromObject(new { Id = id, DynamicStreamId = await _client.SalesStream(), NameEn = list + " 2", NameAr = list + " ar", IsActive = false }));
        Assert.True((bool)(await _client.Call("Filter/UpdateFilter", update))["isSuccess"]);

        var stored = (await _client.StreamFilters(await _client.SalesStream()))[list].Single(f => (Guid)f["id"] == id);
        Assert.Equal(list + " 2", (string)stored["nameEn"]);
        Assert.False((bool)stored["isActive"]);
        // Each field sent must come back unchanged under its camel-cased name, for example
        // ColumnName as columnName, compared as JSON tokens.
        foreach (var field in JObject.FromObject(fields).Properties())
            Assert.Equal(field.Value, stored[char.ToLower(field.Name[0]) + field.Name[1..]], JToken.EqualityComparer);
    }

    [Fact]
    public async Task DeleteFilter_removes_the_filter_and_refuses_an_unknown_one()
    {
        var id = await Create(new { FilterType = 7, ColumnName = "Region", ColumnType = 1 }, "Gone");
        await _client.Call("Filter/DeleteFilter", id);
        Assert.DoesNotContain((await _client.StreamFilters(await _client.SalesStream()))["textFilters"], f => (Guid)f["id"] == id);
        // A second delete of the same id gets 500.
        await _client.Call("Filter/DeleteFilter", id, HttpStatusCode.InternalServerError);
    }

    [Theory]
    [InlineData("", false, "textFilters")]        // the validator refuses an empty name
    [InlineData("", false, "multiSelectFilters")] // of a multi-select filter too
    [InlineData("Twice", true, "textFilters")]    // a second filter with the same names and column is refused
    public async Task CreateFilter_refuses_an_empty_name_and_a_duplicate(string name, bool createFirst, string list)
    {
        var stream = await _client.SalesStream();
        // Takes the fields of the case whose first entry is the list name, as a JObject so that
        // they can be merged.
        var fields = JObject.FromObject(NewFilters.Single(f => (string)f[0] == list)[1]);
        // For the duplicate case, a first filter with the same names and fields is made, so the
        // second create collides with it.
        if (createFirst) await Create(fields, name);
        // Counting before and after shows that the refused create stored nothing.
        var before = (await _client.StreamFilters(stream))[list].Count();
        fields.Merge(JObject.FromObject(new { DynamicStreamId = stream, NameEn = name, NameAr = name + " ar" }));
        await _client.Call("Filter/CreateFilter", fields, HttpStatusCode.InternalServerError);
        Assert.Equal(before, (await _client.StreamFilters(stream))[list].Count());
    }

    /// <summary>
    /// Resolves filter values directly in a fresh DI scope, for a new component on the common
    /// control, and returns the first item of the resolver's tuple, which is the condition text.
    /// </summary>
    async Task<string> Where(DataSourceEnum source, List<FilterValueDto> values, string advancedSql = null)
    {
        using var scope = factory.Services.CreateScope();
        var component = new GeneralComponent { Id = Guid.NewGuid(), ControlId = StaticData.DashboardCommonControlId };
        // An advanced filter is passed only when SQL text is given.
        var advanced = advancedSql == null ? null : new AdvancedFilterDto { Sql = advancedSql };
        return (await scope.ServiceProvider.GetRequiredService<IFilterResolver>().Resolve(component, values, source, advanced)).Item1;
    }

    /// <summary>
    /// The cases trace the rules. A quote in text is doubled, so No'rth becomes No''rth inside
    /// LIKE. Oracle numbers are split on commas with the empty part dropped, so 10,,20 gives two
    /// equalities joined by OR. An empty value list gives the neutral 1=1. A multi-select joins the
    /// key IN list and the value IN list with Or.
    /// </summary>
    [Theory]
    [InlineData(DataSourceEnum.SqlServer, "{FilterType:7,ColumnName:'Region',ColumnType:1}", "{Values:[\"No'rth\"]}", "Region LIKE '%No''rth%'")]
    [InlineData(DataSourceEnum.Oracle, "{FilterType:7,ColumnName:'Amount',ColumnType:2}", "{Values:['10,,20']}", "(Amount = 10 OR Amount = 20)")]
    [InlineData(DataSourceEnum.SqlServer, "{FilterType:7,ColumnName:'Amount',ColumnType:2}", "{Values:['1 OR 1=1']}", null)]
    [InlineData(DataSourceEnum.SqlServer, "{FilterType:7,ColumnName:'Region',ColumnType:1}", "{Values:[]}", " 1=1 ")]
    [InlineData(DataSourceEnum.SqlServer, "{FilterType:8,ColumnName:'SaleDate',DateFilterCondition:3,DateFilterType:1}", "{Values:['2024-01-05']}", "CAST(SaleDate as date) >= CAST('2024-01-05' as date)")]
    [InlineData(DataSourceEnum.Oracle, "{FilterType:8,ColumnName:'SaleDate',DateFilterCondition:4,DateFilterType:2}", "{Values:['2024-01-05']}", "TRUNC(SaleDate) < TRUNC(to_date('05-Jan-24','DD-MON-YY'))")]
    [InlineData(DataSourceEnum.Oracle, "{FilterType:9,SourceColumnId:'Amount',SourceColumnValue:'Region',TargetColumnId:'Amount',TargetColumnValue:'Region',IdTargetColumnType:2,ValueTargetColumnType:1}",
        "{SelectKeyValue:[{Key:'10',Value:'North'},{Key:'20',Value:\"O'Hare\"}]}", "(Amount IN (10,20) Or Region IN ('North','O''Hare'))")]
    [InlineData(DataSourceEnum.SqlServer, "{FilterType:9,SourceColumnId:'Amount',SourceColumnValue:'Region',TargetColumnId:'Amount',TargetColumnValue:'Region',IdTargetColumnType:2,ValueTargetColumnType:1}",
        "{SelectKeyValue:[{Key:'10;20',Value:'North'}]}", null)] // a number column takes numbers only
    public async Task The_filter_resolver_turns_a_chosen_value_into_the_condition_of_its_filter_type(DataSourceEnum source, string filter, string value, string expected)
    {
        // The value JSON fills Values or SelectKeyValue. The id is set to a filter created from
        // the case's fields under a unique GUID name, so the cases never clash.
        var chosen = JsonConvert.DeserializeObject<FilterValueDto>(value);
        chosen.Id = await Create(JObject.Parse(filter), Guid.NewGuid().ToString());
        // A null expectation means the resolver must throw ArgumentException, as it does for a
        // value that is not a number in a number column.
        if (expected == null)
            await Assert.ThrowsAsync<ArgumentException>(() => Where(source, [chosen]));
        else
            Assert.Equal(expected, await Where(source, [chosen]));
    }

    /// <summary>
    /// A null list resolves to the neutral condition 1=1 with spaces around it.
    /// </summary>
    [Fact]
    public async Task The_filter_resolver_takes_no_filter_list_as_no_filter() => Assert.Equal(" 1=1 ", await Where(DataSourceEnum.SqlServer, null));

    /// <summary>
    /// The advanced SQL comes before the value condition, joined by AND. The words is empty become
    /// = '' on SQL Server and IS NULL on Oracle, and the TO_CHAR around the column is removed.
    /// </summary>
    [Theory]
    [InlineData(DataSourceEnum.SqlServer, "SaleDate = '' AND Region LIKE '%N%' ")]
    [InlineData(DataSourceEnum.Oracle, "SaleDate IS NULL AND Region LIKE '%N%' ")]
    public async Task An_advanced_filter_comes_first_with_IS_EMPTY_in_the_sources_dialect_and_TO_CHAR_unwrapped(DataSourceEnum source, string expected)
    {
        var id = await Create(new { FilterType = 7, ColumnName = "Region", ColumnType = 1 }, Guid.NewGuid().ToString());
        Assert.Equal(expected, await Where(source, [new FilterValueDto { Id = id, Values = ["N"] }], "TO_CHAR(SaleDate) is empty"));
    }
}
