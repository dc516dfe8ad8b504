/*
 * Checks the SQL text that the SQL Server and Oracle query runners build; the runners are made
 * directly with null loggers rather than through the host. The SQL Server cases also run their SQL
 * over the Sales table, through the port that BackendFactory reports. The Oracle runner's output
 * is only compared as text. Runner picks an implementation by the name given in each case.
 */
using System.Text.RegularExpressions;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Infrastructure.QueryRunners;
using Microsoft.Extensions.Logging.Abstractions;

namespace Backend.Tests;

/// <summary>The SQL the two query runners build; the SQL Server runner's runs on the stand-in over the Sales table.</summary>
public class QueryRunnerTests(BackendFactory factory) : IClassFixture<BackendFactory>
{
    /// <summary>
    /// One SQL Server runner is reused by every test that runs a query.
    /// </summary>
    readonly SqlServerQueryRunner _sql = new(NullLogger<SqlServerQueryRunner>.Instance);
    /// <summary>
    /// Reaches the database server that the fixture started, on the port it reports.
    /// </summary>
    readonly DataSource _source = new() { ConnectionString = $"Server=127.0.0.1,{factory.SqlServerPort};Database=sample;User Id=sa;Password=sample;Encrypt=false" };

    static IQueryRunner Runner(string name) => name == "sql"
        ? new SqlServerQueryRunner(NullLogger<SqlServerQueryRunner>.Instance)
        : new OracleQueryRunner(NullLogger<OracleQueryRunner>.Instance);

    [Theory]
    [InlineData(DateGroupingEnum.Hourly, "2024-02-10:00")]
    [InlineData(DateGroupingEnum.Day, "2024-02-10")]
    [InlineData(DateGroupingEnum.Week, "2024-02-2")]
    [InlineData(DateGroupingEnum.Month, "2024-02")]
    [InlineData(DateGroupingEnum.Year, "2024")]
    public async Task SqlServer_date_grouping_labels_a_date_with_its_period(DateGroupingEnum grouping, string label)
    {
        // Wraps the grouping expression in a query for the single row with Amount 20 and reads its
        // label back, so each grouping's format is compared on that one date.
        var result = await _sql.Run(_source, [], $"SELECT {_sql.GenerateDateGroupingFormatStatement("SaleDate", grouping)} FROM Sales WHERE Amount = 20", "");
        Assert.Equal(label, Convert.ToString(Assert.Single(result.Data)[0]));
    }

    [Fact]
    public async Task SqlServer_run_counts_with_the_first_statement_and_pages_the_last()
    {
        var query = "SELECT COUNT(*) FROM Sales; SELECT Region AS [Region UNITVALUEKEYWORD] FROM Sales ORDER BY Amount DESC";
        // AddPagination rewrites the query in place, with the arguments 1 and 2.
        _sql.AddPagination(ref query, 1, 2);
        var result = await _sql.Run(_source, [], query, "kg");
        // TableCount comes from the first statement, the count of all five rows, while Data holds
        // only the paged rows of the last statement.
        Assert.Equal(5, result.TableCount);
        Assert.Equal(["South", "North"], result.Data.Select(r => (string)r[0]));
        // The UNITVALUEKEYWORD marker in the column alias is replaced by the unit passed to Run,
        // here kg.
        Assert.Equal("Region kg", Assert.Single(result.HeadersDisplayName));
    }

    [Fact]
    public async Task SqlServer_run_keeps_a_semicolon_inside_text_and_takes_a_closing_one()
    {
        // A semicolon inside a quoted literal does not split the statements, and the closing
        // semicolon leaves no empty statement behind.
        var result = await _sql.Run(_source, [], "SELECT COUNT(*) FROM Sales WHERE Region <> 'A;B'; SELECT Region FROM Sales WHERE Region IN ('North', 'A;B') ORDER BY Amount;", "");
        Assert.Equal(5, result.TableCount);
        Assert.Equal(["North", "North"], result.Data.Select(r => (string)r[0]));
    }

    [Theory]
    [InlineData("sql", "SELECT TOP 5 a FROM (select b FROM T) x ORDER BY a")]
    [InlineData("oracle", "select a FROM (select b FROM T) x ORDER BY a FETCH NEXT 5 ROWS ONLY")]
    public void Top_statement_limits_the_outer_query_only(string runner, string expected)
    {
        var query = "select a FROM (select b FROM T) x ORDER BY a";
        Runner(runner).AddTopStatement(ref query, 5);
        // Only the outer select gets the limit: TOP after SELECT on SQL Server, and FETCH NEXT at
        // the end on Oracle.
        Assert.Equal(expected, query);
    }

    [Theory]
    [InlineData("sql", FilterColumnTypeEnum.Text, "Region IN('O''Hara','North')")]
    [InlineData("sql", FilterColumnTypeEnum.Number, "Region IN(1000,2.5)")]
    [InlineData("oracle", FilterColumnTypeEnum.Text, "(Region IN('O''Hara','North'))")]
    [InlineData("oracle", FilterColumnTypeEnum.Number, "(Region IN(1000,2.5))")]
    public void In_condition_quotes_text_and_writes_numbers_plainly(string runner, FilterColumnTypeEnum type, string expected)
    {
        // Number values are parsed and written back out, so 1e3 becomes 1000 and the padded 2.5 is
        // trimmed. Text values have their quote doubled.
        List<string> values = type == FilterColumnTypeEnum.Text ? ["O'Hara", "North"] : ["1e3", " 2.5 "];
        Assert.Equal(expected, Runner(runner).GenerateInCondition("Region", type, values));
        // A number value that does not parse is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => Runner(runner).GenerateInCondition("Amount", FilterColumnTypeEnum.Number, ["1 OR 1=1"]));
    }

    [Fact]
    public void Oracle_in_condition_puts_at_most_900_values_in_one_list()
    {
        // The 1801 values are split into lists of 900, 900 and 1, joined by OR inside one pair of
        // parentheses.
        var condition = Runner("oracle").GenerateInCondition("ID", FilterColumnTypeEnum.Number, Enumerable.Range(1, 1801).Select(i => $"{i}").ToList());
        Assert.Equal([900, 900, 1], Regex.Matches(condition, @"ID IN\(([^)]*)\)").Select(m => m.Groups[1].Value.Split(',').Length));
        Assert.Matches(@"^\(ID IN\(1,.*,900\) OR ID IN\(901,.*,1800\) OR ID IN\(1801\)\)$", condition);
    }
}
