/*
 * Runs SQL against SQL Server and builds T-SQL fragments for generated dashboard queries. Run
 * splits a script into statements and runs each on its own connection; the last statement gives
 * the data and the earlier ones give a row count. Validate only parses, GetColumns only reads the
 * schema, and ExcuteQueryDataTable runs one parameterized query. The Generate methods return
 * fragments, and their ref twins append those fragments to a query string. GetColumnDateComponent
 * turns the date-grouping text built here back into datetime values, and the injected logger is
 * the only shared state.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Database;
using Dashboard.Dto.Filters;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Globalization;

namespace Dashboard.Backend.Infrastructure.QueryRunners
{
    public class SqlServerQueryRunner: IQueryRunner
    {
        private ILogger<SqlServerQueryRunner> _logger;

        public SqlServerQueryRunner(ILogger<SqlServerQueryRunner> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Delegates to the DataSource overload, so both entry points share the same statement
        /// splitting and result mapping.
        /// </summary>
        public async Task<QueryRunnerDto> Run(IDataComponent item, List<FilterValueDto> filters, string finalQuery, string unitValue, int timeOut = 0)
        {
            return await Run(item.DataSource, filters, finalQuery, unitValue, timeOut); 
        }

        public async Task<bool> Validate(IDataComponent item, List<FilterValueDto> filters, string finalQuery, string unitValue)
        {
            bool isValid = false;
            SqlConnection conn = new SqlConnection(item.DataSource.ConnectionString);

            try
            {
                // The PARSEONLY ON and OFF wrapper makes the server check the syntax without
                // compiling or running the query, so missing objects and runtime errors are not
                // reported, and filters and unitValue take no part in the check.
                string ValidationValidQuery = @"SET PARSEONLY ON;
        " + finalQuery + @"
        SET PARSEONLY OFF; ";
                using (var command = new SqlCommand(ValidationValidQuery, conn))
                {
                    try
                    {
                        await conn.OpenAsync();
                        using SqlDataReader? reader = await command.ExecuteReaderAsync();
                        isValid = true;
                    }
                    catch (Exception e)
                    {
                        // Connection failures and parse errors both end up here; only the message
                        // is logged, and the method returns false instead of throwing.
                        _logger.LogError(e.Message);
                        isValid = false;
                    }
                }
            }
            finally
            {
                if (conn != null)
                    await conn.DisposeAsync();
            }
            return isValid;
        }

        /// <summary>
        /// Returns each result column's name and CLR type in result order, without reading any
        /// rows.
        /// </summary>
        public async Task<List<(string, Type)>> GetColumns(string finalQuery, string connectionString)
        {
            List<(string, Type)> columns = new List<(string, Type)>();
            await using var conn = new SqlConnection(connectionString);

            conn.Open();


            await using var cmd = new SqlCommand(finalQuery, conn);
            {
                using SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
                // SchemaOnly makes the server return only column metadata, one schema row per
                // result column; a null schema table gives an empty list.
                DataTable dt = await reader.GetSchemaTableAsync() ?? new DataTable();
                foreach (DataRow row in dt.Rows)
                {
                    // ColumnName and DataType are the standard schema-table columns, so an int
                    // column Id gives ("Id", typeof(int)).
                    columns.Add((row.Field<string>("ColumnName")!, row.Field<Type>("DataType")!));
                }
                return columns;
            }
        }

        /// <summary>
        /// Returns Data, Headers and HeadersDisplayName from the last statement and TableCount from
        /// the statements before it; a single statement leaves TableCount at its default.
        /// </summary>
        public async Task<QueryRunnerDto> Run(DataSource dataSource, List<FilterValueDto> filters, string finalQuery, string unitValue, int timeOut = 0)
        {
            _logger.LogInformation(finalQuery);

            // Split on the semicolons outside quoted text; a blank statement (after a closing ';') is dropped.
            string[] queries = finalQuery.SplitStatements();
            int queriesCount = queries.Length;

            QueryRunnerDto queryRunnerDto = new QueryRunnerDto();
            // Statements run in order, and each gets a fresh connection, so session state such as
            // temporary tables does not carry over from one statement to the next.
            for (var i = 0; i < queries.Length; i++)
            {
                string sql = queries[i];

                SqlConnection conn = new SqlConnection(dataSource.ConnectionString);
                try
                {
                    await using SqlCommand command = new SqlCommand(sql, conn);
                    // When timeOut is zero or negative, the SqlCommand default timeout stays in
                    // place.
                    if (timeOut > 0)
                    {
                        command.CommandTimeout = timeOut;
                    }

                    conn.Open();
                    var dt = new DataTable();

                    using (var adapter = new SqlDataAdapter(command))
                    {
                        // this will query your database and return the result to your datatable
                        await Task.Run(() => adapter.Fill(dt));

                        // Last query is actual data .. rest are table counts
                        if (i == (queriesCount - 1))
                        {
                            // Each row becomes its array of column values. For example, "SELECT
                            // COUNT(*) FROM t; SELECT a, b FROM t" splits into two statements: the
                            // first sets TableCount, and the second fills these rows with headers
                            // a and b.
                            queryRunnerDto.Data = dt.AsEnumerable().Select(x => x.ItemArray).ToList();
                            queryRunnerDto.Headers = dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                            // The placeholder keyword in a column name is replaced with the unit.
                            // Header "Cost UNITVALUEKEYWORD" with unitValue "kg" shows as "Cost
                            // kg", while Headers keeps the raw name.
                            queryRunnerDto.HeadersDisplayName = queryRunnerDto.Headers.Select(h => h.Replace("UNITVALUEKEYWORD", unitValue)).ToList();
                        }
                        else
                        {
                            // Only the first cell of the first row is read, and each earlier
                            // statement overwrites the value, so the last non-final statement
                            // wins. A NULL cell turns into an empty string, which int.Parse
                            // rejects with FormatException, and a result with no rows fails at
                            // Rows[0].
                            queryRunnerDto.TableCount = int.Parse(dt.Rows[0].ItemArray[0]?.ToString() ?? string.Empty);
                        }

                        // Closing here frees the connection before the next statement opens its
                        // own; if Fill throws, the finally block still disposes it.
                        conn.Close();
                    }
                }
                finally
                {
                    if (conn != null)
                        await conn.DisposeAsync();
                }
            }
            return queryRunnerDto;
        }

        /// <summary>
        /// Runs one query with named parameters and returns all its rows; a null or empty query
        /// returns an empty table without connecting.
        /// </summary>
        public async Task<DataTable> ExcuteQueryDataTable(string finalQuery, string connectionString, List<KeyValuePair<string, object>> parameters)
        {
            if (string.IsNullOrEmpty(finalQuery)) return new DataTable();
            System.Diagnostics.Stopwatch timer = System.Diagnostics.Stopwatch.StartNew();
            timer.Start();
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                await using SqlCommand cmd = new SqlCommand(finalQuery, conn);
                _logger.LogInformation("Executing Query: {finalQuery}", finalQuery);
                foreach (var item in parameters)
                {
                    // Each pair adds a parameter by name and then sets its value through the
                    // collection indexer, so the keys are the parameter names as they appear in
                    // the query text, for example @id.
                    cmd.Parameters.Add(new SqlParameter { ParameterName = item.Key });
                    cmd.Parameters[item.Key].Value = item.Value;
                }
                await conn.OpenAsync();
                var dt = new DataTable();
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    // Fill is synchronous, so it runs on a thread-pool thread; the logged time
                    // covers command setup, opening the connection and filling the table.
                    await Task.Run(() => adapter.Fill(dt));
                    timer.Stop();
                    _logger.LogInformation("Query Executed in {time} ms", timer.ElapsedMilliseconds);
                    await conn.CloseAsync();
                    return dt;
                }
            }
            finally
            {
                if (conn != null)
                    await conn.DisposeAsync();
            }
        }

        private async Task<KeyValuePair<IEnumerable<object[]>, bool>> ReadAsync(System.Data.Common.DbDataReader reader)
        {
            List<object[]> model = new List<object[]>();
            List<object> values = new List<object>();
            bool isException = false;
            try
            {
                while (await reader.ReadAsync().ConfigureAwait(false))
                {
                    values.Clear();

                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        try
                        {
                            values.Add(reader.GetValue(i));
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError(ex.Message);
                            values.Add("");
                        }
                    }
                    model.Add(values.ToArray());
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                isException = true;
            }

            return new KeyValuePair<IEnumerable<object[]>, bool>(model, isException);
        }

        public Task<List<T>> ExcuteQueryTemp<T>(string query, string connectionString, List<KeyValuePair<string, object>> parameters) where T : new()
        {
            throw new NotSupportedException();
        }

        public Task<List<Dictionary<string, object>>> ExcuteQuery(string query, string connectionString, List<KeyValuePair<string, object>> parameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A value of 10 gives "SELECT TOP 10".
        /// </summary>
        public string GenerateTopStatement(int NumberOfRows)
        {
            return $"SELECT TOP {NumberOfRows}";
        }

        public void AddTopStatement(ref string Query, int NumberOfRows)
        {
            // Only the first case-insensitive match of "select" is replaced: "select a from t"
            // with 5 becomes "SELECT TOP 5 a from t", and later SELECTs, such as those in
            // subqueries, stay unchanged.
            Query = new System.Text.RegularExpressions.Regex("select", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(Query, GenerateTopStatement(NumberOfRows), 1);
        }

        public string GenerateDateGroupingFormatStatement(string ColumnName, DateGroupingEnum DateGrouping)
        {
            // Format '0#' pads month, day and hour to two digits. Hourly gives year-MM-DD:HH, Day
            // gives year-MM-DD and Month gives year-MM. Week gives year-MM followed by a
            // week-of-month number, and Year gives the bare year; any other grouping throws
            // ArgumentException.
            var formatDateComponentStatement = DateGrouping switch
            {
                DateGroupingEnum.Hourly =>
                    $"concat (DATEPART(YEAR, {ColumnName}), '-', format(DATEPART(month, {ColumnName}),'0#'), '-' , format(DATEPART(day, {ColumnName}),'0#'), ':', format(DATEPART(HOUR, {ColumnName}), '0#'))",
                DateGroupingEnum.Day => $"concat (concat (DATEPART(YEAR, {ColumnName}), '-'), concat (concat (format(DATEPART(month, {ColumnName}),'0#'), '-') , format(DATEPART(day, {ColumnName}),'0#')))",
                DateGroupingEnum.Week => $"concat (concat (DATEPART(YEAR, {ColumnName}), '-'), concat (concat (format(DATEPART(month, {ColumnName}),'0#'), '-') , datediff(ww,datediff(d,0,dateadd(m,datediff(m,7,{ColumnName}),0))/7*7,dateadd(d,-1,{ColumnName}))+1))",
                DateGroupingEnum.Month => $"concat (DATEPART(YEAR, {ColumnName}), '-', format(DATEPART(month, {ColumnName}),'0#'))",
                DateGroupingEnum.Year => $"DATEPART(YEAR, " + $"{ColumnName}" + ")",
                _ => throw new ArgumentException()
            };
            // The CASE keeps NULL dates NULL; without it, concat would treat the NULL parts as
            // empty and return text made only of separators.
            return $"Case WHEN {ColumnName} IS NOT NULL THEN {formatDateComponentStatement} ELSE NULL END";
        }

        /// <summary>
        /// Appends the expression after a space, and the caller's string is changed in place
        /// through ref.
        /// </summary>
        public void AddDateGroupingFormatStatement(ref string Query, string ColumnName, DateGroupingEnum DateGrouping)
        {
            Query += " " + GenerateDateGroupingFormatStatement(ColumnName, DateGrouping);
        }

        public string GenerateAggregateFunctionStatement(string ColumnName, MeasureCalculationEnum AggregateFunction)
        {
            // Wraps the column in the matching SQL aggregate, so CountDistinct on Price gives
            // COUNT (DISTINCT Price); any other value throws ArgumentException.
            return AggregateFunction switch
            {
                MeasureCalculationEnum.Avg => "AVG (" + $"{ColumnName}" + ")",
                MeasureCalculationEnum.Count => "COUNT (" + $"{ColumnName}" + ")",
                MeasureCalculationEnum.Sum => "SUM (" + $"{ColumnName}" + ")",
                MeasureCalculationEnum.CountDistinct => "COUNT (DISTINCT " + $"{ColumnName}" + ")",
                _ => throw new ArgumentException()
            };
        }

        public void AddAggregateFunctionStatement(ref string Query, string ColumnName, MeasureCalculationEnum AggregateFunction)
        {
            Query += " " + GenerateAggregateFunctionStatement(ColumnName, AggregateFunction);
        }

        public string GenerateRoundFunction(string ColumnName, int Precision)
        {
            // Precision is written as given, so Amount with 2 gives ROUND(Amount, 2).
            return $"ROUND({ColumnName}, {Precision})";
        }

        public void GenerateRoundFunction(ref string Query, string ColumnName, int Precision)
        {
            Query += " " + GenerateRoundFunction(ColumnName, Precision);
        }

        public string GenerateColumnName(string ColumnName)
        {
            // Brackets let names with spaces or reserved words work, so Order Date becomes [Order
            // Date].
            return "[" + $"{ColumnName}" + "]";
        }

        public string GetColumnDateComponent(string ColumnName)
        {
            // Casting to date drops the time part, so all values from the same day compare equal.
            return "CAST(" + ColumnName + " as date)";
        }

        public string GetColumnDateComponent(string ColumnName, DateGroupingEnum DateGrouping)
        {
            // Turns text built by GenerateDateGroupingFormatStatement back into a full date
            // string. Month year-MM gets -1 appended for the first day, Year gets -1-1, and Hourly
            // year-MM-DD:HH becomes year-MM-DD HH:00:00; Day and Week text pass through unchanged.
            var fullDate = DateGrouping switch
            {
                DateGroupingEnum.Week or DateGroupingEnum.Day => ColumnName ?? "",
                DateGroupingEnum.Month => "concat(" + $"{ColumnName}" + ",'-1')",
                DateGroupingEnum.Year => "concat(" + $"{ColumnName}" + ",'-1-1')",
                DateGroupingEnum.Hourly => "concat(replace(" + $"{ColumnName}" + ",':',' '),':00:00')",
                _ => throw new NotImplementedException()
            };
            // Style 120 reads yyyy-mm-dd hh:mi:ss, which matches the strings built above, and a
            // NULL input stays NULL.
            return $"CONVERT(datetime, Case WHEN {ColumnName} IS NOT NULL THEN {fullDate} ELSE NULL END, 120)";
        }

        public string GenerateDateComponentFromStringValue(string Value)
        {
            // The value is trimmed, and single quotes are doubled so that an apostrophe stays
            // inside the literal before the cast to date.
            return "CAST('" + Value.Trim().Replace("'", "''") + "' as date)";
        }

        public string GenerateInCondition(string ColumnName, FilterColumnTypeEnum ColumnType, List<string> ComparisonValues)
        {
            // Text values are quoted with inner quotes doubled, and a null entry becomes ''.
            // Number values must parse as decimals, and other column types throw
            // NotImplementedException. For example, Text with a and b'c gives Col IN('a','b''c').
            var values = ColumnType switch
            {
                FilterColumnTypeEnum.Text => ComparisonValues.Select(x => "'" + x?.Replace("'", "''") + "'").ToList(),
                FilterColumnTypeEnum.Number => ComparisonValues.Select(x => FormatNumericLiteral(x)).ToList(),
                _ => throw new NotImplementedException()
            };
            return ColumnName + " IN(" + string.Join(",", values) + ")";
        }

        private static string FormatNumericLiteral(string value)
        {
            // NumberStyles.Float with the invariant culture accepts a sign, a '.' decimal point
            // and an exponent, but no thousands separators. So " 1e3 " gives 1000, while "1,000"
            // or null throws ArgumentException.
            if (value == null || !decimal.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                throw new ArgumentException($"Invalid numeric filter value: {value}");
            }
            // Writing the parsed decimal back out with the invariant culture always uses '.' as
            // the separator, whatever the machine culture, so only digits, a sign and a point go
            // into the SQL.
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public string StringEmptyValue(bool IsEmpty)
        {
            // Returns only the comparison part, which goes after a column expression: true gives
            // "= ''" and false gives "!= ''".
            return IsEmpty ? "= ''" : "!= ''";
        }

        public void AddPagination(ref string Query, int Offset, int PageSize)
        {
            Query += " " + GeneratePaginationStatement(Offset, PageSize);
        }

        public string GeneratePaginationStatement(int Offset, int PageSize)
        {
            // SQL Server accepts OFFSET and FETCH only after an ORDER BY, so the target query
            // needs one. With Offset 20 and PageSize 10, rows 21 to 30 are returned.
            return $"OFFSET {Offset} ROWS FETCH NEXT {PageSize} ROWS ONLY";
        }
    }
}
