/*
 * Checks Component/GetChartData on the Sales stream by building a fresh component per case with
 * Chart. Chart creates the component, updates it with the axes, grouping, limit and condition,
 * posts filter values, and reduces each row to "label[:label2]:sum". The expected strings follow
 * from the five Sales rows in the class summary. The last theory skips HTTP and the database: it
 * asks the chart-builder strategy from the service container for a query, and checks pieces of the
 * SQL text for Oracle and SQL Server.
 */
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

/// <summary>Component/GetChartData on the Sales stream: North 10 (2024-01-05) and 20 (2024-02-10), South 5 (2024-01-20) and 15 (2025-01-02), East 7.5 (2024-03-15).</summary>
public class ChartDataTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    /// <summary>
    /// One BackendFactory is shared by every test in the class, so each Chart call adds another
    /// component to the same stream.
    /// </summary>
    readonly HttpClient _client = factory.CreateClient();

    /// <summary>A component of the type summing Amount over the axes, read through GetChartData; each row as its labels and sum, "label[:label2]:sum".
    /// A column with line chart gives each row as a column row and as a line row: these are checked alike and given once.</summary>
    async Task<string> Chart(int type, string first, string second = null, int grouping = 1, int limit = 0, int mode = 0,
        string condition = null, Func<JToken, object> filters = null)
    {
        var stream = await _client.SalesStream();
        var columns = await _client.Call($"Stream/GetStreamDetails/{stream}");
        // Finds a column id by name anywhere in the stream details with a JSONPath filter. A null
        // name becomes Guid.Empty, which leaves that axis unset.
        Guid Column(string name) => name == null ? Guid.Empty : (Guid)columns.SelectToken($"$..[?(@.columnName == '{name}')].id");
        // The component is created with only its type and names, then given every setting in one
        // update. MeasureCalculation 3 with Amount as the y axis is the sum the summary describes,
        // and LimitRowCount is always 2.
        var id = (await _client.Call("AnalysisComponent/CreateAnalysisComponent", new { DynamicStreamId = stream, NameEn = "C", NameAr = "C", ChartType = type }))["id"];
        await _client.Call("AnalysisComponent/UpdateAnalysisComponent", new
        {
            Id = id, DynamicStreamId = stream, NameEn = "C", NameAr = "C", ChartType = type, MeasureCalculation = 3, YAxisId = Column("Amount"),
            FirstXAxisId = Column(first), SecondXAxisId = Column(second), DateGrouping = grouping, LimitResultOperation = limit, LimitResultMode = mode,
            LimitRowCount = 2, FilterCondition = condition, Colors = new string[0], StreamFilters = new object[0]
        });
        // The filter builder receives the stream's filter definitions, so it can pick real filter
        // ids. Without it the body is an empty array.
        var body = filters?.Invoke(await _client.StreamFilters(stream)) ?? new object[0];
        var data = await _client.Call($"Component/GetChartData?componentId={id}&controlId={StaticData.DashboardCommonControlId}", body);
        // Keeps the rows whose last element is not leftOut. It drops each row's first element and
        // the mode markers, then joins the rest with ":". For example, a row whose later elements
        // are "North", 30 and "column" becomes "North:30".
        string Rows(string leftOut) => string.Join(" ", data["componentQuery"].Where(row => (string)row.Last() != leftOut).Select(row =>
            string.Join(":", row.Skip(1).Where(v => (string)v is not ("OneAxisMode" or "column" or "line")))));
        // For a column-with-line chart, this compares the column rows with the line rows. For
        // other charts no row carries either marker, so both calls return the same full list.
        Assert.Equal(Rows("line"), Rows("column"));
        return Rows("line");
    }

    [Theory]
    [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)]
    public async Task GetChartData_gives_the_sums_by_the_axis_for_every_chart_type(int type)
    {
        // Sums: North 10 + 20 = 30, South 5 + 15 = 20, East 7.5, with the labels in alphabetical
        // order.
        Assert.Equal("East:7.5 North:30 South:20", await Chart(type, "Region", type == 1 ? "SaleDate" : null)); // the pie ignores a second axis
    }

    [Fact]
    public async Task GetChartData_answers_nothing_without_a_known_control()
    {
        var id = await _client.SalesComponent("No control");
        // Without a controlId the endpoint answers 204 No Content, which Call returns as null.
        Assert.Null(await _client.Call($"Component/GetChartData?componentId={id}", new object[0], System.Net.HttpStatusCode.NoContent));
    }

    [Fact]
    public async Task A_column_charts_tooltip_styles_its_html_and_shows_the_values_with_no_unit()
    {
        var id = await _client.SalesComponent("Tooltip");
        var tooltip = (await _client.Call($"Component/GetChartData?componentId={id}&controlId={StaticData.DashboardCommonControlId}", new object[0]))["componentConfiguration"]["tooltip"];
        Assert.Equal("<span style=\"font-size:10px\">{point.key}</span><table>", (string)tooltip["headerFormat"]);
        Assert.Equal("<tr><td style=\"color:{series.color};padding:0\">{series.name}: </td><td style=\"padding:0\"><b>{point.y:.1f}</b></td></tr>", (string)tooltip["pointFormat"]);
    }

    [Theory]
    [InlineData(1, "2024-01-05:10 2024-01-20:5 2024-02-10:20 2024-03-15:7.5 2025-01-02:15")]
    [InlineData(2, "2024-01-1:10 2024-01-3:5 2024-02-2:20 2024-03-3:7.5 2025-01-1:15")] // year-month-week of the month
    [InlineData(3, "2024-01:15 2024-02:20 2024-03:7.5 2025-01:15")]
    [InlineData(4, "2024:42.5 2025:15")]
    [InlineData(5, "2024-01-05:00:10 2024-01-20:00:5 2024-02-10:00:20 2024-03-15:00:7.5 2025-01-02:00:15")]
    public async Task A_date_axis_is_grouped_by_the_date_grouping_in_date_order(int grouping, string expected)
    {
        // Type 3 on SaleDate alone. Year grouping adds 10 + 5 + 20 + 7.5 = 42.5 for 2024, and
        // month grouping gives 2024-01 = 10 + 5 = 15. Week labels use the week of the month, so
        // January 5 is week 1 and January 20 is week 3.
        Assert.Equal(expected, await Chart(3, "SaleDate", grouping: grouping));
    }

    [Theory]
    [InlineData("SaleDate", 1, 0, "2024-02-10:20 2025-01-02:15")]  // top: the 2 days of highest total
    [InlineData("Region", 1, 0, "North:2024:30 South:2024:5 South:2025:15")] // the 2 regions of highest total, all their rows, by rank
    [InlineData("Region", 2, 0, "East:2024:7.5 South:2024:5 South:2025:15")] // lowest: the 2 regions of lowest total
    [InlineData("Region", 1, 1, "North:2024:30 South:2025:15")]              // old mode: the 2 highest rows
    [InlineData("Region", 2, 1, "South:2024:5 East:2024:7.5")]               // old mode: the 2 lowest rows
    [InlineData("Region", 1, 1, "North:2024:30 South:2025:15", 4)]           // old mode, column with line: the 2 highest rows, each a column and a line
    public async Task A_limit_keeps_the_top_or_lowest_results(string first, int limit, int mode, string expected, int type = 2)
    {
        // A Region axis gets SaleDate as a second axis grouped by year (4). SaleDate alone is
        // grouped by day (1). Traced with a limit of 2: the region totals North 30, South 20, East
        // 7.5 keep North and South for top and East and South for lowest. The region-year rows 30,
        // 5, 15, 7.5 keep 30 and 15 as the highest rows and 5 and 7.5 as the lowest.
        Assert.Equal(expected, await Chart(type, first, first == "Region" ? "SaleDate" : null, first == "Region" ? 4 : 1, limit, mode));
    }

    [Theory]
    [InlineData("date", 1, "2024-02-01", "East:7.5 North:20 South:15")] // the "from" date filter
    [InlineData("date", 2, "2024-02-10", "North:30 South:5")]           // the "to" date filter
    [InlineData("multi", 0, "North,East", "East:7.5 North:30")]
    [InlineData("Region", 1, "out", "South:20")]                         // an on-the-run text filter
    [InlineData("Amount", 2, "10", "North:10")]                          // an on-the-run number filter
    public async Task Filter_values_narrow_the_data(string filter, int kind, string value, string expected)
    {
        // Date filters are picked by their dateFilterType (1 from, 2 to) and sent as type 8. The
        // multi-select filter sends key/value pairs as type 9. Any other name becomes an
        // on-the-run filter (type 10) on that column, with a random id and the kind as its column
        // type. Traced: from 2024-02-01 leaves North 20, South 15, East 7.5. Up to 2024-02-10
        // leaves North 10 + 20 and South 5. Only "South" contains "out".
        Assert.Equal(expected, await Chart(9, "Region", filters: stream => new[] { filter switch
        {
            "date" => (object)new { Id = stream["dateFilters"].Single(f => (int)f["dateFilterType"] == kind)["id"], Type = 8, Values = new[] { value } },
            "multi" => new { Id = stream["multiSelectFilters"][0]["id"], Type = 9, SelectKeyValue = value.Split(',').Select(v => new { Key = v, Value = v }) },
            _ => new { Id = Guid.NewGuid(), Type = 10, IsOnTheRunFilter = true, OnTheRunColumnName = filter, OnTheRunColumnType = kind, Values = new[] { value } }
        } }));
    }

    [Fact]
    public async Task The_components_filter_condition_narrows_the_data_with_IS_EMPTY_and_TO_CHAR_turned_into_sql()
    {
        // Amount > 8 keeps North 10 and 20 and South 15, dropping South 5 and East 7.5. Every
        // region is non-empty, so the first clause removes nothing.
        Assert.Equal("North:30 South:15", await Chart(2, "Region", condition: "TO_CHAR(Region) IS NOT EMPTY AND Amount > 8"));
    }

    /// <summary>
    /// Fixed axes for the SQL theory: SaleDate is always the first, date-grouped axis and Region
    /// the second.
    /// </summary>
    static readonly ColumnField Region = new() { ColumnName = "Region", ColumnType = FilterColumnTypeEnum.Text };
    static readonly ColumnField SaleDate = new() { ColumnName = "SaleDate", ColumnType = FilterColumnTypeEnum.Date };

    [Theory]
    [InlineData(DataSourceEnum.Oracle, DateGroupingEnum.Week, 0, 0, "SELECT  Zero_Column,\n\tSaleDate,\n\tRegion,\n\tAmount FROM(\r\nSELECT\r\n    0 AS Zero_Column,\n\tTO_CHAR(SaleDate,'YYYY-MM-W') AS SaleDate,",
        "GROUP BY \r\n    TO_CHAR(SaleDate,'YYYY-MM-W'),\n\tRegion", "ORDER BY\r\n    to_date(SaleDate, 'YYYY-MM-DD')")]
    [InlineData(DataSourceEnum.Oracle, DateGroupingEnum.Month, 1, 0, "WITH AggregationRanked AS (\r\n    SELECT\r\n        TO_CHAR(SaleDate,'YYYY-MM') AS SaleDate,\r\n        RANK() OVER (ORDER BY ROUND(SUM (Amount), 2) DESC) AS rank",
        "ORDER BY RANK \r\n    OFFSET 0 ROWS FETCH NEXT 3 ROWS ONLY", "AND TO_CHAR(SaleDate,'YYYY-MM')= TopRankCompareColumn", "ORDER BY\r\n    rank, to_date(SaleDate, 'YYYY-MM')")]
    [InlineData(DataSourceEnum.Oracle, DateGroupingEnum.Hourly, 0, 0, "TO_CHAR(SaleDate,'YYYY-MM-DD HH24') AS SaleDate,", "ORDER BY\r\n    to_date(SaleDate, 'YYYY-MM-DD HH24')")]
    [InlineData(DataSourceEnum.Oracle, DateGroupingEnum.Year, 2, 1, "SELECT * FROM(\r\nSELECT\r\n", "ORDER BY\r\n    4 ASC, to_date(SaleDate, 'YYYY') FETCH NEXT 3 ROWS ONLY")]
    [InlineData(DataSourceEnum.SqlServer, DateGroupingEnum.Year, 2, 1, "SELECT TOP 3 * FROM(\r\nSELECT\r\n", "ORDER BY\r\n    4 ASC, CONVERT(datetime, Case WHEN SaleDate IS NOT NULL THEN concat(SaleDate,'-1-1') ELSE NULL END, 120)")]
    public void The_chart_sql_is_written_in_the_data_sources_dialect(DataSourceEnum source, DateGroupingEnum grouping, int limit, int mode, params string[] parts)
    {
        // The query is generated straight from the registered strategy, with "[where]" as a marker
        // for the condition text. The limit and mode numbers are cast onto the enums in the same
        // order as the Chart helper's limit and mode.
        var sql = factory.Services.GetRequiredService<IChartBuilderStrategy>().CreateQueryBuilder(ChartTypeEnum.StackedChart).GenerateQuery(new()
        {
            DataSource = source, TableName = "Sales", WhereCondition = "[where]", FirstXAxis = SaleDate, SecondXAxis = Region, YAxises = [new() { ColumnName = "Amount" }],
            AggregationFunction = MeasureCalculationEnum.Sum, DateGrouping = grouping, LimitResultOperation = (LimitResultModeEnum)limit, LimitResultMode = (TopOptionModeEnum)mode, LimitRowCount = 3
        });
        // Every expected piece must appear somewhere, and the last piece of each case must be the
        // exact end of the SQL.
        Assert.All(parts, part => Assert.Contains(part, sql));
        Assert.EndsWith(parts[^1], sql);
    }
}
