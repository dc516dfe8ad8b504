/*
 * Suggests which columns of a datasource table to use as measures and which as dimensions. The
 * handler loads the datasource's connection string and engine type, reads the table's columns
 * through an engine-specific query runner, then runs one count-distinct query over a row-limited
 * subquery. Numeric and text columns are grouped by their distinct counts with one-dimensional
 * k-means in GetClusters, and cluster rank decides each role; boolean columns are always returned
 * as dimensions.
 */
using System.Text.RegularExpressions;
using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Helpers;
using Dashboard.Dto.DynamicStream;
using Dashboard.Dto.Enums;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetTableSuggegtions;

public class GetTableSuggestionsQueryHandler : IRequestHandler<GetTableSuggestionsQuery, List<TableColumnSuggestionDto>>
{
    private readonly IRepository<Domain.Models.DataSource> _dataSourceRepository;
    private readonly IQueryRunnerStrategy _queryRunnerStrategy;

    public GetTableSuggestionsQueryHandler(
        IRepository<Domain.Models.DataSource> dataSourceRepository,
        IQueryRunnerStrategy queryRunnerStrategy)
    {
        _dataSourceRepository = dataSourceRepository;
        _queryRunnerStrategy = queryRunnerStrategy;
    }
    public async Task<List<TableColumnSuggestionDto>> Handle(GetTableSuggestionsQuery request, CancellationToken cancellationToken)
    {

        // A missing datasource aborts the request with a generic exception before any SQL is built
        // or run.
        var dbRet = await _dataSourceRepository.FindByKey(request.Datasource);
        if (dbRet == null)
            throw new Exception("Error loading data");

        // A null or empty table name skips this check; otherwise only word characters, dots,
        // square brackets and double quotes may appear, so forms like [dbo].[Orders] or
        // "public"."orders" pass while spaces or semicolons throw.
        if (!string.IsNullOrEmpty(request.TableName) && !Regex.IsMatch(request.TableName, @"^[\w\.\[\]""]+$"))
            throw new Exception("Invalid table name");

        // The runner is chosen by the datasource's engine, and every later SQL fragment (row
        // limit, aggregate, column quoting) and execution call goes through it.
        var queryRunner = _queryRunnerStrategy.Create(dbRet.DataSourceEnum);
        // The always-false 1<>1 predicate returns no rows, so this query is only used to learn
        // column names and types.
        var query = "SELECT * FROM " + request.TableName + " WHERE 1<>1";

        var colRet = await queryRunner.GetColumns(query, dbRet.ConnectionString);

        // Item1 of each tuple is the column name and Item2 the type value converted to the DTO
        // column type enum.
        var columnMapped = colRet.Select(x => new TableColumnsDto()
        {
            ColumnType = x.Item2.ToColumnTypeEnum(),
            ColumnName = x.Item1
        }).ToList();

        var numericColumnsCountDistinct = new Dictionary<string, double>();
        var textColumnsCountDistinct = new Dictionary<string, double>();

        // The source is passed by ref so the runner can rewrite it with its own row-limit form for
        // totalCount rows, bounding the cost of the distinct counts.
        var totalCount = 200000;
        string SourceSubQuery = "SELECT * FROM " + request.TableName;
        queryRunner.AddTopStatement(ref SourceSubQuery, totalCount);

        // Builds one SELECT with a count-distinct aggregate for each non-boolean column, each
        // aliased with the column's own name in double quotes, over the limited source aliased
        // SourceRows; the result is a single row of counts.
        var queryDistinct = $"select \r\n" +
                            $"{string.Join(",\n", columnMapped.Where(x=>x.ColumnType != ColumnTypeEnumDto.BooleanType).Select(x =>
                                queryRunner.GenerateAggregateFunctionStatement(queryRunner.GenerateColumnName(x.ColumnName),
                           MeasureCalculationEnum.CountDistinct)+" AS \""+x.ColumnName+"\""))}\r\nfrom ("
                            + SourceSubQuery +")"+
                            " SourceRows";

        var data = await queryRunner.ExcuteQueryDataTable(queryDistinct, dbRet.ConnectionString, new List<KeyValuePair<string, object>>());
        for (var i = 0; i < data.Columns.Count; i++)
        {
            // Each result column pairs its alias with the distinct count from the only row,
            // converted to double.
            var column = (data.Columns[i].ColumnName, Convert.ToDouble(data.Rows[0][i]));
            // The alias is matched back to the schema case-insensitively; only string and number
            // columns are recorded, so other types such as dates get no role.
            switch (columnMapped.Find(x=> x.ColumnName.Equals(column.Item1, StringComparison.OrdinalIgnoreCase)).ColumnType)
            {
                case ColumnTypeEnumDto.StringType:
                    textColumnsCountDistinct.Add(column.Item1, column.Item2);
                    break;
                case ColumnTypeEnumDto.NumberType:
                    numericColumnsCountDistinct.Add(column.Item1, column.Item2);
                    break;
            }
        }
        var allCandidates = numericColumnsCountDistinct.Union(textColumnsCountDistinct).OrderByDescending(x => x.Value);

        
        // k is 4 only when there are more than 3 candidates, since k-means needs at least k
        // points; with 3 or fewer everything falls into one cluster.
        var allClusters = GetClusters(allCandidates,
            allCandidates.Count() > 3 ? 4 : 1);


        // Measures are numeric columns whose names do not end in an id suffix in the listed
        // casings; for example OrderId and UUID are excluded while Amount stays.
        var measuresCandidates= numericColumnsCountDistinct.Where(x=> !x.Key.EndsWith("id") && !x.Key.EndsWith("uuid") && !x.Key.EndsWith("ID") && !x.Key.EndsWith("UUID") && !x.Key.EndsWith("iD") && !x.Key.EndsWith("Id")).OrderByDescending(x => x.Value);

        var measureClusters = GetClusters(measuresCandidates,
            measuresCandidates.Count() > 3 ? 4 : 1);
        
        // Dimensions are every remaining numeric or text column whose distinct count is above 1,
        // so columns holding a single value are dropped.
        var dimensionCandidates= numericColumnsCountDistinct.Union(textColumnsCountDistinct).Except(measuresCandidates).Where(x=> x.Value>1).OrderByDescending(x => x.Value);
        var DimensionsClusters = GetClusters(dimensionCandidates,
            dimensionCandidates.Count() > 3 ? 4 : 1);

        var model = new List<TableColumnSuggestionDto>();
        // Clusters arrive ordered by centroid descending, so with 4 clusters Take(3) drops the
        // lowest-count group; e.g. counts 5000, 4800, 300, 20, 2 clustered as
        // {5000,4800},{300},{20},{2} keep all but the column with 2.
        foreach (var cluster in measureClusters?.Take(3) ?? Array.Empty<IEnumerable<KeyValuePair<string, double>>>())
        {
            model.AddRange(cluster.Select(x => new TableColumnSuggestionDto()
            {
                ColumnName = x.Key,
                StreamColumnType = DynamicStreamColumnTypeEnumDto.MeasureType,
                ColumnDataType = ColumnTypeEnumDto.NumberType
            }) ?? Array.Empty<TableColumnSuggestionDto>());
        }
        // With more than 3 dimension candidates the two highest-centroid clusters are skipped,
        // keeping the lower-cardinality groups; the data type is then looked up by exact,
        // case-sensitive name.
        foreach (var cluster in DimensionsClusters?.Skip(dimensionCandidates.Count() > 3 ? 2 : 0) ?? Array.Empty<IEnumerable<KeyValuePair<string, double>>>())
        {
            model.AddRange(cluster.Select(x => new TableColumnSuggestionDto()
            {
                ColumnName = x.Key,
                StreamColumnType = DynamicStreamColumnTypeEnumDto.DimensionType,
                ColumnDataType = columnMapped.First(y=>x.Key.Equals(y.ColumnName)).ColumnType
            }) ?? Array.Empty<TableColumnSuggestionDto>());
        }
        
        // Booleans were left out of the distinct query, so they are added here as dimensions
        // regardless of cardinality.
        model.AddRange(columnMapped.Where(x => x.ColumnType == ColumnTypeEnumDto.BooleanType).Select(x => new TableColumnSuggestionDto()
        {
            ColumnName = x.ColumnName,
            ColumnDataType = ColumnTypeEnumDto.BooleanType,
            StreamColumnType = DynamicStreamColumnTypeEnumDto.DimensionType
        }) ?? Array.Empty<TableColumnSuggestionDto>());
        
        return model;
    }
    
    
    
    
    
    /// <summary>
    /// Groups the values by one-dimensional k-means on their numbers and returns the groups ordered
    /// by centroid, highest first; null or empty input gives an empty sequence before any
    /// clustering runs.
    /// </summary>
    public IEnumerable<IEnumerable<KeyValuePair<string, double>>> GetClusters(
        IEnumerable<KeyValuePair<string, double>> Values, int NumberOfClusters)
    {
        if (Values == null || Values.Count() == 0)
        {
            return Enumerable.Empty<IEnumerable<KeyValuePair<string, double>>>();
        }
        // Each value becomes a one-element feature vector, so clustering depends only on the
        // distinct count.
        var data = Values.Select(v => new[] { v.Value }).ToArray();
        var kmeans = new Accord.MachineLearning.KMeans(k: NumberOfClusters);
        var clusters = kmeans.Learn(data);
        // Compute assigns each point a cluster label, in the same order as the input values.
        var categories = kmeans.Compute(data);

        // Each label is paired back with its original key/value by index, grouped, ranked by that
        // cluster's centroid, and copied into a list.
        return categories
            .Select((label, index) => new
            {
                Label = label,
                KeyValue = Values.ElementAt(index)
            })
            .GroupBy(x => x.Label)
            .OrderByDescending(x => clusters.Centroids[x.Key][0])
            .Select(x => 
                new List<KeyValuePair<string, double>>(x.Select(y => new KeyValuePair<string, double>(y.KeyValue.Key, y.KeyValue.Value)))
                );
    }
}
