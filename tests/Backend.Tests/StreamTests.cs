/*
 * Tests the stream endpoints on StreamFactory, a host that adds an Orders table to the SQLite file
 * and a second data source whose runner only records SQL. Helpers build stream bodies and post
 * them, then read back either the API replies or the Filter rows stored in the EF Core context.
 * The last tests upload an Excel workbook made with ClosedXML, preview it, and then create a table
 * on the recorded source, checking in order the three SQL texts the recorder caught. OracleSql is
 * one list per fixture, so its indices hold only while no other test in the class reaches that
 * source.
 */
using System.Net;
using System.Reflection;
using System.Text;
using ClosedXML.Excel;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend.Tests;

/// <summary>The test program with an Orders table in the stand-in's file and an Oracle data source whose runner records its SQL.</summary>
public class StreamFactory : BackendFactory
{
    public List<string> OracleSql { get; } = [];

    public StreamFactory()
    {
        // Creates the Orders table with five rows in sample.db under Folder before the host is
        // built, so the Sample source can read it.
        using var connection = new SqliteConnection($"Data Source={Path.Combine(Folder, "sample.db")}");
        connection.Open();
        var command = connection.CreateCommand();
        command.CommandText = @"CREATE TABLE Orders (City TEXT, CityId INTEGER, Units INTEGER, Price REAL, OrderDate DATETIME);
            INSERT INTO Orders VALUES ('Cairo', 1, 3, 10.5, '2024-01-05'), ('Giza', 2, 5, 20, '2024-02-10'),
                ('Cairo', 1, 2, 7.25, '2024-03-15'), ('Alex', 3, 8, 12, '2025-01-02'), ('Giza', 2, 1, 3, '2025-02-20');";
        command.ExecuteNonQuery();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        // Index 1 of DataSources adds a second source after the one in the base settings; its
        // connection string is not used, because the recorder answers in place of a runner.
        builder.UseSetting("DataSources:1:Name", "Oracle");
        builder.UseSetting("DataSources:1:DataSourceEnum", "2");
        builder.UseSetting("DataSources:1:ConnectionString", "Data Source=oracle;User Id=u;Password=p");
        // Placed first among the IQueryRunnerFactory registrations, and given the factory's shared
        // OracleSql list.
        builder.ConfigureTestServices(s => s.Insert(0, ServiceDescriptor.Singleton<IQueryRunnerFactory>(new OracleRecorder(OracleSql))));
    }
}

/// <summary>Takes the place of the Oracle runner: records each SQL text given to it and answers with no rows.</summary>
public class OracleRecorder(List<string> sql) : IQueryRunnerFactory
{
    public bool AppliesTo(DataSourceEnum type) => type == DataSourceEnum.Oracle;
    public IQueryRunner Create()
    {
        // DispatchProxy generates an IQueryRunner whose every call goes to Recorder.Invoke. The
        // list is set on the proxy after creation, because DispatchProxy builds the Recorder
        // itself.
        var runner = DispatchProxy.Create<IQueryRunner, Recorder>();
        ((Recorder)(object)runner).Sql = sql;
        return runner;
    }

    public class Recorder : DispatchProxy
    {
        public List<string> Sql;
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // The first argument of every call is taken as SQL text, whatever the method. Each
            // answer is a completed task holding an empty row list.
            Sql.Add((string)args[0]);
            return Task.FromResult(new List<Dictionary<string, object>>());
        }
    }
}

public class StreamTests(StreamFactory factory) : IClassFixture<StreamFactory>
{
    const string Base = "/dashboardApi/Stream/";
    readonly HttpClient _client = factory.CreateClient();

    static StringContent Json(object body) => new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
    async Task<JToken> Get(string action) => JToken.Parse(await _client.GetStringAsync(Base + action));
    async Task<JToken> Post(string action, object body)
    {
        var response = await _client.PostAsync(Base + action, Json(body));
        var text = await response.Content.ReadAsStringAsync();
        // The reply text is the assertion message, so a failure shows the server's error.
        Assert.True(response.IsSuccessStatusCode, text);
        return JToken.Parse(text);
    }
    /// <summary>
    /// The data source id by English name; Single throws unless exactly one source matches.
    /// </summary>
    async Task<Guid> Source(string name) => (Guid)(await Get("GetDataSources")).Single(s => (string)s["nameEn"] == name)["id"];
    /// <summary>
    /// Joins each item's chosen fields with colons and the items with spaces; for example,
    /// columnName and columnType of City give City:1. A missing key gives an empty part.
    /// </summary>
    static string Line(JToken list, params string[] keys) => string.Join(" ", list.Select(x => string.Join(":", keys.Select(k => x[k]))));

    /// <summary>
    /// The default id, Guid.Empty, is used for creation. The CityId dimension is described by the
    /// text column City.
    /// </summary>
    async Task<object> StreamBody(string table, Guid id = default) => new
    {
        id, dataSourceId = await Source("Sample"), tableName = table, tableShortName = "o", streamNameAr = "طلبات", streamNameEn = table,
        measures = new[] { new { displayNameAr = "كمية", displayNameEn = "Units", columnName = "Units", columnType = 2 } },
        dateDimensions = new[] { new { displayNameAr = "تاريخ", displayNameEn = "Order date", columnName = "OrderDate", columnType = 3 } },
        dimensions = new[] { new { displayNameAr = "مدينة", displayNameEn = "City", columnName = "CityId", columnType = 2, descriptionColumnName = "City", descriptionColumnType = 1 } },
    };
    async Task<Guid> Create(string table) => (Guid)(await Post("CreateStream", await StreamBody(table)))["id"];

    /// <summary>
    /// Reads the stored filters directly, sorted by Title, so the tests can check their types and
    /// fields.
    /// </summary>
    async Task<List<Filter>> Filters(Guid streamId)
    {
        using var scope = factory.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<EfDashboardDbContext>().Filters
            .Where(f => f.DynamicStreamId == streamId).OrderBy(f => f.Title).ToListAsync();
    }

    [Fact]
    public async Task GetTableColumns_gives_each_column_with_its_type()
    {
        var columns = await Get($"GetTableColumns/Orders/{await Source("Sample")}");
        // Columns come in table order with their types; the REAL column Price counts as a number,
        // 2.
        Assert.Equal("City:1 CityId:2 Units:2 Price:2 OrderDate:3", Line(columns, "columnName", "columnType"));
    }

    [Theory]
    [InlineData("GetTableColumns")]
    [InlineData("GetTableSuggestions")]
    public async Task A_table_name_with_a_space_is_refused(string action)
    {
        // The %20 makes a table name with a space, which both actions refuse with 500 and an
        // Invalid table name message.
        var response = await _client.GetAsync($"{Base}{action}/Ord%20ers/{await Source("Sample")}");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("Invalid table name", await response.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData("Orders")]
    [InlineData("main.Orders")] // a schema-qualified name
    public async Task GetTableSuggestions_offers_numbers_as_measures_and_ids_and_text_as_dimensions(string table)
    {
        var suggestions = await Get($"GetTableSuggestions/{table}/{await Source("Sample")}");
        // The number columns Units and Price are offered with stream column type 1; CityId, a
        // number, and City, text, are both offered with type 2.
        Assert.Equal("Units:1:2 Price:1:2 CityId:2:2 City:2:1", Line(suggestions, "columnName", "streamColumnType", "columnDataType"));
    }

    [Fact]
    public async Task CreateStream_stores_the_stream_and_generates_its_filters()
    {
        var id = await Create("Created");
        var filters = await Filters(id);
        // One multi-select filter for the dimension, named by its English display name, and a From
        // and a To filter for the date dimension.
        Assert.Equal(["City", "From Order date", "To Order date"], filters.Select(f => f.Title));
        var city = Assert.IsType<MultiSelectFilter>(filters[0]);
        // The multi-select filter takes the id column as its source id and the description column
        // as its value, typed Number and Text.
        Assert.Equal("CityId City Number Text", $"{city.SourceColumnId} {city.SourceColumnValue} {city.IdTargetColumnType} {city.ValueTargetColumnType}");
        Assert.Equal([DateTypeEnum.StartDate, DateTypeEnum.EndDate], filters.Skip(1).Cast<DateFilter>().Select(f => f.DateType));
    }

    [Theory]
    [InlineData("CreateStream")]
    [InlineData("UpdateStream")]
    public async Task A_table_name_another_live_stream_has_is_refused_in_any_case(string action)
    {
        // The live stream keeps the name in mixed case, and the request below sends it
        // upper-cased.
        await Create("Taken" + action);
        // For an update, a second stream is made so that the request renames an existing stream
        // onto the taken name. For a create, the id is Guid.Empty.
        var id = action == "UpdateStream" ? await Create("Free" + action) : Guid.Empty;
        var response = await _client.PostAsync(Base + action, Json(await StreamBody("TAKEN" + action.ToUpper(), id)));
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("Table Already Exist", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task GetStreams_lists_the_streams()
    {
        var id = await Create("Listed");
        Assert.Contains(await Get("GetStreams"), s => (Guid)s["id"] == id && (string)s["tableName"] == "Listed");
    }

    [Fact]
    public async Task GetStreamMinimal_gives_the_stream_and_refuses_an_unknown_one()
    {
        var id = await Create("Minimal");
        var stream = await Get($"GetStreamMinimal/{id}");
        Assert.Equal($"Minimal o طلبات {await Source("Sample")}", $"{stream["tableName"]} {stream["tableShortName"]} {stream["streamNameAr"]} {stream["dataSourceId"]}");
        // An unknown id gives 500.
        Assert.Equal(HttpStatusCode.InternalServerError, (await _client.GetAsync($"{Base}GetStreamMinimal/{Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task GetStreamDetails_gives_the_column_lists()
    {
        var id = await Create("Detailed");
        var stream = await Get($"GetStreamDetails/{id}");
        // Measures and date dimensions carry no description type, so their last part is empty.
        Assert.Equal("Units:2:", Line(stream["measures"], "columnName", "columnType", "descriptionColumnType"));
        Assert.Equal("OrderDate:3:", Line(stream["dateDimensions"], "columnName", "columnType", "descriptionColumnType"));
        Assert.Equal("CityId:2:City:1", Line(stream["dimensions"], "columnName", "columnType", "descriptionColumnName", "descriptionColumnType"));

        // a drill-down entry gives its own column's types: City (text, described by CityId) under CityId
        ((JArray)stream["dimensions"]).Add(JObject.FromObject(new { displayNameAr = "م", displayNameEn = "Town", columnName = "City", columnType = 1, descriptionColumnName = "CityId", descriptionColumnType = 2 }));
        // The first update stores City as another dimension entry.
        await Post("UpdateStream", stream);
        stream = await Get($"GetStreamDetails/{id}");
        JToken Dimension(string column) => stream["dimensions"].Single(d => (string)d["columnName"] == column);
        // The second update links CityId's drill-down list to City by id only.
        Dimension("CityId")["drilldownColumns"] = new JArray(new JObject { ["id"] = Dimension("City")["id"] });
        await Post("UpdateStream", stream);
        stream = await Get($"GetStreamDetails/{id}");
        // The drill-down entry comes back with City's own types, not CityId's.
        Assert.Equal("City:1:CityId:2", Line(Dimension("CityId")["drilldownColumns"], "columnName", "columnType", "descriptionColumnName", "descriptionColumnType"));
    }

    [Fact]
    public async Task GetColumnsByStreamId_reads_the_columns_of_the_streams_table()
    {
        // A stream over Orders reads its columns from the table itself, listed the same way as
        // GetTableColumns.
        var columns = await Get($"GetColumnsByStreamId/{await Create("Orders")}");
        Assert.Equal("City:1 CityId:2 Units:2 Price:2 OrderDate:3", Line(columns, "columnName", "columnType"));
    }

    [Fact]
    public async Task UpdateStream_replaces_the_columns_and_updates_the_generated_filters()
    {
        var id = await Create("Updated");
        var stream = (JObject)await Get($"GetStreamDetails/{id}");
        stream["streamNameEn"] = "Renamed";
        // Replacing the measures swaps Units for Price; the dimension keeps its id and only its
        // display name changes.
        stream["measures"] = JArray.FromObject(new[] { new { displayNameAr = "سعر", displayNameEn = "Price", columnName = "Price", columnType = 2 } });
        stream["dimensions"][0]["displayNameEn"] = "Town";
        Assert.Equal("Renamed", (string)(await Post("UpdateStream", stream))["streamNameEn"]);

        var updated = await Get($"GetStreamDetails/{id}");
        Assert.Equal("Price", Line(updated["measures"], "columnName"));
        // The same dimension id with the new display name shows that the entry was updated in
        // place rather than added.
        Assert.Equal($"{stream["dimensions"][0]["id"]}:Town", Line(updated["dimensions"], "id", "displayNameEn"));
        // The City filter is renamed Town, so it now sorts after the date filters.
        Assert.Equal(["From Order date", "To Order date", "Town"], (await Filters(id)).Select(f => f.Title));
    }

    [Fact]
    public async Task DeleteStream_hides_the_stream_and_frees_its_table_name()
    {
        var id = await Create("Deleted");
        // DeleteStream reports isSuccess in the body rather than by status; an unknown id gives
        // false.
        Assert.True((bool)(await Post("DeleteStream", id))["isSuccess"]);
        Assert.DoesNotContain(await Get("GetStreams"), s => (Guid)s["id"] == id);
        Assert.False((bool)(await Post("DeleteStream", Guid.NewGuid()))["isSuccess"]);
        // Making a stream over the same table again succeeds, so the deleted stream no longer
        // holds the name.
        await Create("Deleted");
    }

    static async Task<JToken> Upload(HttpClient client)
    {
        using var workbook = new XLWorkbook();
        var sheet = workbook.AddWorksheet("Data");
        // A header row and two data rows; the quote in O'Hara and the space in Branch Name
        // exercise escaping and column naming.
        object[][] rows = [["Branch Name", "Units", "Sold On"], ["Cairo", 3, new DateTime(2024, 1, 5)], ["O'Hara", 5, new DateTime(2024, 2, 10)]];
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < 3; c++)
                sheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
        var file = new MemoryStream();
        // The workbook is written into memory and posted as the multipart field File, with an xlsx
        // file name.
        workbook.SaveAs(file);
        var response = await client.PostAsync(Base + "UploadStreamFile", new MultipartFormDataContent { { new ByteArrayContent(file.ToArray()), "File", "branches.xlsx" } });
        return JToken.Parse(await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UploadStreamFile_previews_the_sheets_columns_and_rows()
    {
        var preview = await Upload(_client);
        // The uploaded file is removed from the UploadStream folder before the assertions, so it
        // is deleted even if one of them fails.
        File.Delete(Path.Combine("UploadStream", (string)preview["fileId"]));
        Assert.EndsWith(".xlsx", (string)preview["fileId"]);
        // Spaces in the headers become underscores, and each type follows the cells below it: text
        // 1, number 2, date 3.
        Assert.Equal("Branch_Name:1 Units:2 Sold_On:3", Line(preview["header"], "columnName", "columnType"));
        // Dates are previewed in month/day/year form, with the time.
        Assert.Equal("Cairo 3 01/05/2024 00:00:00|O'Hara 5 02/10/2024 00:00:00", string.Join("|", preview["previewData"].Select(r => string.Join(" ", r))));
    }

    [Fact]
    public async Task CreateStreamFromFile_writes_the_oracle_table_and_its_rows_then_the_stream()
    {
        var preview = await Upload(_client);
        // Excluding Units leaves only Branch_Name and Sold_On in the created table.
        preview["header"][1]["includeColumn"] = false;
        var stream = await Post("CreateStreamFromFile", new
        {
            dataSourceId = await Source("Oracle"), fileId = preview["fileId"], streamNameAr = "فروع", streamNameEn = "Branches",
            tableName = "Branches", tableShortName = "b", header = preview["header"],
        });
        File.Delete(Path.Combine("UploadStream", (string)preview["fileId"]));

        Assert.Equal("Branches", (string)stream["tableName"]);
        // First the runner checks whether the upper-cased table name exists.
        Assert.Equal("SELECT table_name FROM user_tables WHERE table_name = 'BRANCHES'", factory.OracleSql[0]);
        // Then the table is created with the kept columns upper-cased, plus an UploadDate column.
        Assert.Matches(@"EXECUTE IMMEDIATE 'CREATE TABLE BRANCHES \(\s*BRANCH_NAME NVARCHAR2\(2000\),\s*SOLD_ON DATE,\s*UploadDate DATE\s*\)';", factory.OracleSql[1]);
        // Finally one block inserts all the rows and doubles the quote in O'Hara. The cell dates
        // go in month-first form, and UploadDate comes from the current time in day-first form.
        Assert.Matches(@"^BEGIN\s+INSERT ALL\s+INTO BRANCHES \(BRANCH_NAME, SOLD_ON, UploadDate\) VALUES \('Cairo', TO_DATE\('01/05/2024 00:00:00', 'MM/DD/YYYY HH24:MI:SS'\), TO_DATE\('[\d/: ]+', 'DD/MM/YYYY HH24:MI:SS'\)\)\s+"
            + @"INTO BRANCHES \(BRANCH_NAME, SOLD_ON, UploadDate\) VALUES \('O''Hara', TO_DATE\('02/10/2024 00:00:00', [^\n]+\s+SELECT 1 FROM dual;\s+EXCEPTION", factory.OracleSql[2]);
        // Exactly three SQL texts, so nothing else reached the recorder in this test.
        Assert.Equal(3, factory.OracleSql.Count);
    }
}
