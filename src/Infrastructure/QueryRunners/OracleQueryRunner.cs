/*
 * Runs SQL against Oracle for the dashboard backend and builds the Oracle-dialect SQL fragments
 * that callers splice into queries. Run splits a script into statements, fills a DataTable for
 * each on its own connection, and turns the last one into rows and headers. Any earlier statements
 * only feed TableCount. Validate checks each statement with EXPLAIN PLAN. The ExcuteQuery methods
 * return rows as typed objects, dictionaries or a DataTable. The helper region holds only string
 * builders that add row limits, date grouping, aggregates, IN lists and paging to a query text.
 */
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Database;
using Dashboard.Dto.Filters;
using Microsoft.Extensions.Logging;
using Oracle.ManagedDataAccess.Client;

namespace Dashboard.Backend.Infrastructure.QueryRunners;

public class OracleQueryRunner : IQueryRunner
{
    private readonly ILogger<OracleQueryRunner> _logger;

    public OracleQueryRunner(ILogger<OracleQueryRunner> logger)
    {
        _logger = logger;
    }


    /// <summary>
    /// Runs the query with CommandBehavior.SchemaOnly, so no rows are fetched. It reads each
    /// column's name and .NET type from the schema table, one row per result column, and a null
    /// schema table yields an empty list.
    /// </summary>
    public async Task<List<(string ColumnName, Type ColumnType)>> GetColumns(string finalQuery, string connectionString)
    {
        List<(string Name, Type Type)> columns = new List<(string Name, Type Type)>();
        await using OracleConnection conn = new OracleConnection(connectionString);

        conn.Open();

        await using OracleCommand? cmd = new OracleCommand(finalQuery, conn);
        using OracleDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
        DataTable dt = await reader.GetSchemaTableAsync() ?? new DataTable();

        foreach (DataRow row in dt.Rows)
        {
            columns.Add((row.Field<string>("ColumnName"), row.Field<Type>("DataType")));
        }

        return columns;
    }

    /// <summary>
    /// Forwards to the DataSource overload using the component's data source; the filters are
    /// passed along unchanged.
    /// </summary>
    public async Task<QueryRunnerDto> Run(IDataComponent item, List<FilterValueDto> filters, string finalQuery,
        string unitValue, int timeOut = 0)
    {
        return await Run(item.DataSource, filters, finalQuery, unitValue, timeOut);
    }


    /// <summary>
    /// Returns an empty result for a null or empty query. Otherwise any failure is logged with the
    /// full query text and rethrown to the caller.
    /// </summary>
    public async Task<QueryRunnerDto> Run(DataSource dataSource, List<FilterValueDto> filters, string finalQuery,
        string unitValue, int timeOut = 0)
    {
        try
        {
            if (string.IsNullOrEmpty(finalQuery))
            {
                return new QueryRunnerDto
                {
                    Data = new List<object[]>(),
                    TableCount = 0,
                    Headers = new List<string>(),
                    HeadersDisplayName = new List<string>(),
                };
            }

            _logger.LogInformation(finalQuery);

            Console.WriteLine(finalQuery);

            // Statements are split on the semicolons outside quoted text, a blank one (after a closing
            // ';') is dropped, and each runs on its own connection. The final statement supplies rows
            // and headers; the ones before it only supply TableCount.
            string[] queries = finalQuery.SplitStatements();
            // The count decides which statement is last. With two statements, the first sets
            // TableCount and the second supplies Data and Headers. With one statement, TableCount
            // is left at its default.
            int queriesCount = queries.Length;
            QueryRunnerDto queryRunnerDto = new QueryRunnerDto();
            for (int i = 0; i < queries.Length; i++)
            {
                string sql = queries[i];
                await using OracleConnection conn = new OracleConnection(dataSource.ConnectionString);

                await using OracleCommand? command = new OracleCommand(sql, conn);
                // Zero or a negative value keeps the provider's default command timeout.
                if (timeOut > 0)
                {
                    command.CommandTimeout = timeOut;
                }

                conn.Open();

                DataTable dt = new DataTable();
                using OracleDataAdapter? adapter = new OracleDataAdapter(command);
                // Lets Fill load Oracle NUMBER values that exceed .NET decimal precision instead
                // of failing with InvalidCastException.
                adapter.SuppressGetDecimalInvalidCastException = true;

                // Fill is synchronous, so it is pushed to the thread pool to keep the caller's
                // thread free.
                await Task.Run(() => adapter.Fill(dt));

                if (i == queriesCount - 1)
                {
                    queryRunnerDto.Data = dt.AsEnumerable().Select(x => x.ItemArray).ToList();
                    queryRunnerDto.Headers = dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                    // Only the display names get the unit substituted; Headers keeps the raw
                    // column names. For example, with unitValue "USD", a column named
                    // COST_UNITVALUEKEYWORD shows as COST_USD.
                    queryRunnerDto.HeadersDisplayName = queryRunnerDto.Headers
                        .Select(h => h.Replace("UNITVALUEKEYWORD", unitValue)).ToList();
                }
                else
                {
                    // A non-final statement must return at least one row whose first value parses
                    // as an int. Otherwise the exception reaches the catch below, where it is
                    // logged and rethrown.
                    queryRunnerDto.TableCount = int.Parse(dt.Rows[0].ItemArray[0]?.ToString() ?? string.Empty);
                }


                conn.Close();
            }


            return queryRunnerDto;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "query is {FinalQuery}", finalQuery);
            throw;
        }
    }


    /// <summary>
    /// Unlike Run, every statement shares one connection. Each is prefixed with EXPLAIN PLAN FOR,
    /// so Oracle parses and plans it without running it.
    /// </summary>
    public async Task<bool> Validate(IDataComponent item, List<FilterValueDto> filters, string finalQuery,
        string unitValue)
    {
        await using OracleConnection conn = new OracleConnection(item.DataSource.ConnectionString);

        conn.Open();

        string[] queries = finalQuery.SplitStatements();

        foreach (string query in queries)
        {
            try
            {
                string sql = " EXPLAIN PLAN FOR  \r\n        " + query + "\r\n        ";

                await using OracleCommand? command = new OracleCommand(sql, conn);

                await using OracleDataReader? reader = await command.ExecuteReaderAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "query is {FinalQuery}", finalQuery);
                // Stops at the first statement that fails to plan, so later statements are never
                // checked.
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Reads every remaining row into object arrays. A field that cannot be read is logged and
    /// stored as an empty string, so the row keeps its width. A failure in the row loop ends
    /// reading and sets the flag, and the rows read so far are still returned.
    /// </summary>
    private async Task<KeyValuePair<IEnumerable<object[]>, bool>> ReadAsync(DbDataReader reader)
    {
        List<object[]> model = new List<object[]>();
        List<object> values = new List<object>();
        bool isException = false;
        try
        {
            while (await reader.ReadAsync().ConfigureAwait(false))
            {
                // The one buffer is reused for every row; ToArray below copies it, so earlier rows
                // are not changed by later ones.
                values.Clear();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        values.Add(reader.GetValue(i));
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error in reading data");
                        values.Add("");
                    }
                }

                model.Add(values.ToArray());
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error in reading data");
            isException = true;
        }

        return new KeyValuePair<IEnumerable<object[]>, bool>(model, isException);
    }

    /// <summary>
    /// Maps each row to a new T through MapToObject and returns an empty list for a null or empty
    /// query.
    /// </summary>
    public async Task<List<T>> ExcuteQueryTemp<T>(string finalQuery, string connectionString,
        List<KeyValuePair<string, object>> parameters) where T : new()
    {
        List<T> model = new List<T>();
        if (string.IsNullOrEmpty(finalQuery))
            return model;


        await using OracleConnection conn = new OracleConnection(connectionString);

        await using OracleCommand? command = new OracleCommand(finalQuery, conn);

        // Parameters are added by name, but unless BindByName is set, ODP.NET binds them by
        // position. The list order must therefore follow the placeholders' order in the query.
        foreach (KeyValuePair<string, object> item in parameters)
        {
            command.Parameters.Add(item.Key, item.Value);
        }

        conn.Open();
        await using (OracleDataReader? reader = await command.ExecuteReaderAsync())
        {
            while (reader.Read())
            {
                model.Add(MapToObject<T>(reader));
            }
        }

        conn.Close();

        return model.ToList();
    }

    /// <summary>
    /// Builds one dictionary per row, keyed by column name. If two columns share a name, the later
    /// value overwrites the earlier one in the row.
    /// </summary>
    public async Task<List<Dictionary<string, object>>> ExcuteQuery(string finalQuery, string connectionString,
        List<KeyValuePair<string, object>> parameters)
    {
        List<Dictionary<string, object>> model = new List<Dictionary<string, object>>();
        if (string.IsNullOrEmpty(finalQuery))
            return model;

        await using OracleConnection conn = new OracleConnection(connectionString);

        await using OracleCommand? command = new OracleCommand(finalQuery, conn);

        foreach (KeyValuePair<string, object> item in parameters)
        {
            command.Parameters.Add(item.Key, item.Value);
        }

        conn.Open();
        await using (OracleDataReader? reader = await command.ExecuteReaderAsync())
        {
            // A result with no rows skips the loop, so the caller gets an empty list.
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string headerName = reader.GetName(i);
                        object value = reader.GetValue(i);
                        row[headerName] = value;
                    }

                    model.Add(row);
                }
            }
        }

        conn.Close();

        return model;
    }

    /// <summary>
    /// Fills a DataTable with the same decimal setting and thread-pool Fill as Run. The elapsed
    /// time logged covers opening the connection and filling the table.
    /// </summary>
    public async Task<DataTable> ExcuteQueryDataTable(string finalQuery, string connectionString,
        List<KeyValuePair<string, object>> parameters)
    {
        if (string.IsNullOrEmpty(finalQuery))
            return new DataTable();

        Stopwatch timer = Stopwatch.StartNew();
        timer.Start();
        await using OracleConnection conn = new OracleConnection(connectionString);

        await using OracleCommand? command = new OracleCommand(finalQuery, conn);
        _logger.LogInformation("Executing Query: {finalQuery}", finalQuery);
        foreach (KeyValuePair<string, object> item in parameters)
        {
            command.Parameters.Add(item.Key, item.Value);
        }

        await conn.OpenAsync();

        DataTable dt = new DataTable();
        using OracleDataAdapter? adapter = new OracleDataAdapter(command);
        adapter.SuppressGetDecimalInvalidCastException = true;

        await Task.Run(() => adapter.Fill(dt));
        timer.Stop();
        _logger.LogInformation("Query Executed in {time} ms", timer.ElapsedMilliseconds);
        await conn.CloseAsync();

        return dt;
    }

    /// <summary>
    /// Matches each column to a public property of T by name, ignoring case. Columns with no
    /// matching property, and NULL values, are skipped, so those properties keep the values set by
    /// T's constructor. The raw provider value is assigned directly, so the property's type must
    /// accept it or SetValue throws.
    /// </summary>
    public static T MapToObject<T>(IDataReader reader) where T : new()
    {
        T obj = new T();
        PropertyInfo[]? properties = typeof(T).GetProperties();

        for (int i = 0; i < reader.FieldCount; i++)
        {
            string? columnName = reader.GetName(i);
            PropertyInfo? property =Array.Find(properties, p => p.Name.Equals(columnName, StringComparison.OrdinalIgnoreCase));
            if (property != null && !reader.IsDBNull(i))
            {
                var value = reader.GetValue(i);
                property.SetValue(obj, value);
            }
        }

        return obj;
    }

    #region Helpers

    /// <summary>
    /// For example, 10 gives "FETCH NEXT 10 ROWS ONLY", which limits the rows of a query already
    /// built.
    /// </summary>
    public string GenerateTopStatement(int NumberOfRows)
    {
        return $"FETCH NEXT {NumberOfRows} ROWS ONLY";
    }

    /// <summary>
    /// Appends to the caller's string through ref, separated by one space.
    /// </summary>
    public void AddTopStatement(ref string Query, int NumberOfRows)
    {
        Query += " " + GenerateTopStatement(NumberOfRows);
    }

    /// <summary>
    /// Formats the column as text so rows group by the chosen period. The Week format uses W,
    /// Oracle's week of the month, so the result looks like year, month and then week number 1 to
    /// 5. An unlisted enum value throws ArgumentException.
    /// </summary>
    public string GenerateDateGroupingFormatStatement(string ColumnName, DateGroupingEnum DateGrouping)
    {
        return DateGrouping switch
        {
            DateGroupingEnum.Hourly => $"TO_CHAR({ColumnName},'YYYY-MM-DD HH24')",
            DateGroupingEnum.Day => $"TO_CHAR({ColumnName},'YYYY-MM-DD')",
            DateGroupingEnum.Week => $"TO_CHAR({ColumnName},'YYYY-MM-W')",
            DateGroupingEnum.Month => $"TO_CHAR({ColumnName},'YYYY-MM')",
            DateGroupingEnum.Year => $"TO_CHAR({ColumnName},'YYYY')",
            _ => throw new ArgumentException()
        };
    }

    public void AddDateGroupingFormatStatement(ref string Query, string ColumnName, DateGroupingEnum DateGrouping)
    {
        Query += " " + GenerateDateGroupingFormatStatement(ColumnName, DateGrouping);
    }


    /// <summary>
    /// CountDistinct places DISTINCT inside the parentheses; an unlisted enum value throws
    /// ArgumentException.
    /// </summary>
    public string GenerateAggregateFunctionStatement(string ColumnName, MeasureCalculationEnum AggregateFunction)
    {
        return AggregateFunction switch
        {
            MeasureCalculationEnum.Avg => $"AVG ({ColumnName})",
            MeasureCalculationEnum.Count => $"COUNT ({ColumnName})",
            MeasureCalculationEnum.Sum => $"SUM ({ColumnName})",
            MeasureCalculationEnum.CountDistinct => $"COUNT (DISTINCT {ColumnName})",
            _ => throw new ArgumentException()
        };
    }

    public void AddAggregateFunctionStatement(ref string Query, string ColumnName,
        MeasureCalculationEnum AggregateFunction)
    {
        Query += " " + GenerateAggregateFunctionStatement(ColumnName, AggregateFunction);
    }

    public string GenerateRoundFunction(string ColumnName, int Precision)
    {
        return $"ROUND({ColumnName}, {Precision})";
    }

    public void GenerateRoundFunction(ref string Query, string ColumnName, int Precision)
    {
        Query += " " + GenerateRoundFunction(ColumnName, Precision);
    }

    /// <summary>
    /// Double quotes make an Oracle quoted identifier, which matches the column name exactly,
    /// including its case.
    /// </summary>
    public string GenerateColumnName(string ColumnName)
    {
        return $"\"{ColumnName}\"";
    }

    public string GetColumnDateComponent(string ColumnName)
    {
        return $"TRUNC({ColumnName})";
    }

    /// <summary>
    /// Converts a text column back to a date with the same mask that the grouping uses, so grouped
    /// strings can be compared as dates; Week uses the day mask.
    /// </summary>
    public string GetColumnDateComponent(string ColumnName, DateGroupingEnum DateGrouping)
    {
        string DateFormat = DateGrouping switch
        {
            DateGroupingEnum.Day => "YYYY-MM-DD",
            DateGroupingEnum.Week => "YYYY-MM-DD",
            DateGroupingEnum.Month => "YYYY-MM",
            DateGroupingEnum.Year => "YYYY",
            DateGroupingEnum.Hourly => "YYYY-MM-DD HH24",
            _ => throw new NotImplementedException()
        };

        return $"to_date({ColumnName}, '{DateFormat}')";
    }


    /// <summary>
    /// DateTime.Parse uses the current culture. The value is then rewritten as a day-month-year
    /// literal and wrapped in TRUNC to drop the time.
    /// </summary>
    public string GenerateDateComponentFromStringValue(string Value)
    {
        DateTime dt = DateTime.Parse(Value);

        return "TRUNC(to_date('" + dt.ToString("dd-MMM-yy") + "','DD-MON-YY'))";
    }

    /// <summary>
    /// Text values are quoted, with single quotes doubled. Number values are parsed with the
    /// invariant culture and written back, and a value that is not a number throws
    /// ArgumentException. Values are grouped 900 per IN list and joined with OR. For example, 2000
    /// values give three lists of 900, 900 and 200 inside one pair of parentheses, and an empty
    /// list yields "()".
    /// </summary>
    public string GenerateInCondition(string ColumnName, FilterColumnTypeEnum ColumnType,
        List<string> ComparisonValues)
    {
        List<string> updatedComparisionValues = ColumnType switch
        {
            FilterColumnTypeEnum.Text => ComparisonValues.Select(x => "'" + x?.Replace("'", "''") + "'").ToList(),
            FilterColumnTypeEnum.Number => ComparisonValues.Select(FormatNumericLiteral).ToList(),
            _ => throw new NotImplementedException()
        };

        List<string> sqlStatements = new();
        List<string> subset = new();

        foreach (string val in updatedComparisionValues)
        {
            subset.Add(val);
            if (subset.Count == 900)
            {
                sqlStatements.Add($"{ColumnName} IN({string.Join(",", subset)})");
                subset.Clear();
            }
        }

        if (subset.Count > 0)
        {
            sqlStatements.Add($"{ColumnName} IN({string.Join(",", subset)})");
        }

        return $"({string.Join(" OR ", sqlStatements)})";
    }

    private static string FormatNumericLiteral(string value)
    {
        // NumberStyles.Float allows a sign, a decimal point and an exponent but no group
        // separators. So "1e3" becomes "1000", while "1,000" is rejected.
        if (!decimal.TryParse(value?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number))
        {
            throw new ArgumentException($"Invalid numeric value: {value}");
        }

        return number.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True yields the null test and false the not-null test, ready to follow a column name.
    /// </summary>
    public string StringEmptyValue(bool IsEmpty)
    {
        return IsEmpty ? "IS NULL" : "IS NOT NULL";
    }

    public void AddPagination(ref string Query, int Offset, int PageSize)
    {
        Query += " " + GeneratePaginationStatement(Offset, PageSize);
    }

    /// <summary>
    /// Offset counts the rows skipped, so Offset 20 with PageSize 10 returns rows 21 to 30 of the
    /// ordered result.
    /// </summary>
    public string GeneratePaginationStatement(int Offset, int PageSize)
    {
        return $"OFFSET {Offset} ROWS FETCH NEXT {PageSize} ROWS ONLY";
    }

    #endregion Helpers
}
