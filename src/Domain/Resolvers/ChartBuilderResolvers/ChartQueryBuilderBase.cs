using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers
{
    /// <summary>
    /// Abstract class that provides a straight line, for example some of chart models requires a one extra column to always be available.
    /// Once you want some charts such as PIE Chart in which we have one column for grouping, which previously we have provided Zero_Column that we can group our column over it.
    /// </summary>
    public abstract class ChartQueryBuilderBase : IChartQueryBuilder
    {

        /// <summary>
        /// For each chart builder we need to generate specific columns first,
        /// This is a static columns we need to append it first in the final query
        /// </summary>
        protected abstract List<string> GenerateStaticSelectColumnsFirst();


        /// <summary>
        /// Column used to order the records when a top or lowest limit is applied
        /// </summary>
        protected abstract string OrderByForTopOption();


        /// <summary>
        /// Rows that each group gives (column with line gives a column row and a line row); a top or lowest limit keeps n groups
        /// </summary>
        protected virtual int RowsPerGroup => 1;


        /// <summary>
        /// it converts the expression to a boolean based on current supported database
        /// </summary>
        protected readonly IQueryRunnerStrategy _queryResolverStrategy;


        /// <summary>
        /// Base query for building main conditions
        /// </summary>
        protected IQueryRunner _queryRunner;


        /// <summary>
        /// holds value of current query user has provided
        /// </summary>
        protected QueryBuilderDto QueryBuilderModel;


        public ChartQueryBuilderBase(IQueryRunnerStrategy queryResolverStrategy)
        {
            _queryResolverStrategy = queryResolverStrategy;
        }


        /// <summary>
        /// Attempts to build up a full query based on current query builder param
        /// </summary>
        /// <param name="QueryBuilderDto"></param>
        /// <returns></returns>
        public virtual string GenerateQuery(QueryBuilderDto QueryBuilderDto)
        {
            QueryBuilderModel = QueryBuilderDto;
            _queryRunner = _queryResolverStrategy.Create(QueryBuilderModel.DataSource);

            if (QueryBuilderDto.LimitResultOperation == LimitResultModeEnum.None)
            {
                var BaseQuery = GenerateBaseQuery(AliasModeEnum.WithAlias)
                .Replace("[SelectOptional]", "")
                .Replace("[TableNameOptional]", "")
                .Replace("[GroupByOptional]", "")
                .Replace("[WHERE]", WhereStatement());


                return $"SELECT {GenerateSelectColumns(AliasModeEnum.OnlyAlias)} FROM(\r\n{BaseQuery}\r\n) BaseQueryReadyForOrder\r\nORDER BY\r\n    {OrderByStatement(defaultOrder: "2")}";
            }
            else
            {
                return QueryBuilderModel.LimitResultMode switch
                {
                    TopOptionModeEnum.Default => GenerateTopQueryDefaultMode(),
                    TopOptionModeEnum.OldMode => GenerateTopQueryOldMode(),
                    _ => throw new NotSupportedException("Limit mode is not supported"),
                };
            }
        }
        /// <summary>
        /// General base query no matter what type of chart is selected as builder mode
        /// </summary>
        protected virtual string GenerateBaseQuery(AliasModeEnum AliasMode = AliasModeEnum.None)
        {

            return "SELECT\r\n" +
                   $"    {GenerateSelectColumns(AliasMode)}\r\n" +
                   "    [SelectOptional]" +
                   "\r\nFROM \r\n" +
                   $"    {TableName()} [TableNameOptional]\r\n" +
                   "WHERE\r\n" +
                   "    [WHERE]\r\n" +
                    "GROUP BY \r\n" +
                   $"    {GroupByStatement()}\r\n    [GroupByOptional]";
        }
        /// <summary>
        /// attempts to generate a query which build on top of aggregation query in which it selects top or lowest result and order based up on that
        /// </summary>
        /// <returns></returns>
        protected virtual string GenerateTopQueryOldMode()
        {


            StringBuilder queryStatement = new StringBuilder();

            string orderByStatement = OrderByForTopOption() + " " + (QueryBuilderModel.LimitResultOperation == LimitResultModeEnum.Lowest ? "ASC" : "DESC");

            // the HAVING goes after each GROUP BY of the base query, and the rows of one group stay together (ordered by the axes 2 and 3)
            queryStatement.Append("SELECT * FROM(\r\n" +
                $"{GenerateBaseQuery(AliasModeEnum.WithAlias)}\r\n" +
                ") TopRankingRecords\r\n" +
                "ORDER BY\r\n" +
                $"    {OrderByStatement(orderByStatement, defaultOrder: "2")}{(RowsPerGroup > 1 ? ", 2, 3" : "")}");

            var query = queryStatement.Replace("[SelectOptional]", "")
                .Replace("[WHERE]", WhereStatement())
                .Replace("[TableNameOptional]", "")
                .Replace("[GroupByOptional]", $"\r\nHAVING\r\n    {HavingStatement()}")
                .ToString();

            _queryRunner.AddTopStatement(ref query, QueryBuilderModel.LimitRowCount * RowsPerGroup);

            return query;
        }

        /// <summary>
        /// Generates sql query based up RANK OVER
        /// </summary>
        /// <returns></returns>
        protected virtual string GenerateTopQueryDefaultMode()
        {
            var Query = GenerateBaseQuery(AliasModeEnum.WithAlias)
                .Replace("[SelectOptional]", ",rank")
                .Replace("[TableNameOptional]", ",TopRanked")
                .Replace("[GroupByOptional]", ",rank")
                .Replace("[WHERE]", WhereStatement() + " AND " + TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasModeEnum.None) + "= TopRankCompareColumn");

            return "WITH AggregationRanked AS (\r\n" +
            "    SELECT\r\n" +
            $"        {TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasModeEnum.WithAlias)},\r\n" +
            $"        RANK() OVER (ORDER BY {_queryRunner.GenerateRoundFunction(_queryRunner.GenerateAggregateFunctionStatement(QueryBuilderModel.YAxises[0].ColumnName, QueryBuilderModel.AggregationFunction), 2)} {(QueryBuilderModel.LimitResultOperation == LimitResultModeEnum.Lowest ? "ASC" : "DESC")}) AS rank\r\n" +
            "    FROM\r\n" +
            $"        {TableName()}\r\n" +
            "    WHERE\r\n" +
            $"        {WhereStatement()} AND {QueryBuilderModel.YAxises[0].ColumnName} IS NOT NULL\r\n" +
            "    GROUP BY\r\n" +
            $"        {TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasModeEnum.None)}\r\n" +
            "),\r\n" +
            "TopRanked AS (\r\n" +
            "    SELECT\r\n" +
            $"        {TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasModeEnum.OnlyAlias)} AS TopRankCompareColumn,\r\n" +
            "        rank\r\n" +
            "    FROM\r\n" +
            "        AggregationRanked\r\n" +
            "    ORDER BY RANK \r\n" +
            $"    OFFSET 0 ROWS FETCH NEXT {QueryBuilderModel.LimitRowCount} ROWS ONLY\r\n" +
            ")\r\n" +
            $"SELECT {GenerateSelectColumns(AliasModeEnum.OnlyAlias)} FROM ({Query}\r\n" +
            "HAVING \r\n" +
            $"    {HavingStatement()}\r\n" +
            ") TopRankingRecords\r\n" +
            "ORDER BY\r\n" +
            $"    {OrderByStatement(ranking: "rank")}";
        }
        /// <summary>
        /// Generate needed columns for select statement on native query
        /// </summary>
        /// <returns></returns>
        protected virtual string GenerateSelectColumns(AliasModeEnum AliasMode)
        {
            StringBuilder QueryStatement = new StringBuilder();

            var FirstPartOfQuery = GenerateStaticSelectColumnsFirst();

            /// by default GenerateStaticSelectColumnsFirst would be with alias, but some queries does not need alias in that case we need to either remove alias or generate for inner query uses
            FirstPartOfQuery
                = AliasMode switch
                {
                    AliasModeEnum.None => FirstPartOfQuery?.Select(x => x.Split("AS")[0]).ToList(),
                    AliasModeEnum.OnlyAlias => FirstPartOfQuery?.Select(x => x.Split("AS")[1]).ToList(),
                    AliasModeEnum.WithAlias => FirstPartOfQuery?.Select(x => x).ToList(),
                } ?? new List<string>();

            if (FirstPartOfQuery?.Count > 0)
            {
                QueryStatement.AppendFormat("{0},\n\t", string.Join(",\n\t", FirstPartOfQuery));
            }


            QueryStatement.AppendFormat("{0},\n\t{1}", GetFirstColumnAndSecondColumn(true, AliasMode), GenerateDynamicSelectModeColumns(AliasMode));

            var SecondPartOfQuery = GenerateStaticSelectColumnsLast();

            /// by default GenerateStaticSelectColumnsLast would be with alias, but some queries does not need alias in that case we need to either remove alias or generate for inner query uses
            SecondPartOfQuery
                = AliasMode switch
                {
                    AliasModeEnum.None => SecondPartOfQuery?.Select(x => x.Split("AS")[0]).ToList(),
                    AliasModeEnum.OnlyAlias => SecondPartOfQuery?.Select(x => x.Split("AS")[1]).ToList(),
                    AliasModeEnum.WithAlias => SecondPartOfQuery?.Select(x => x).ToList(),
                } ?? new List<string>();

            if (SecondPartOfQuery?.Count > 0)
            {
                QueryStatement.AppendFormat("\n\t,{0}", string.Join(",\n\t", SecondPartOfQuery));
            }

            return QueryStatement.ToString();
        }

        /// <summary>
        /// For each chart builder we need to generate specific columns last,
        /// This is a static columns we need to append it last in the final query
        /// </summary>
        protected virtual List<string> GenerateStaticSelectColumnsLast()
        {
            return null;
        }
        protected virtual string GenerateDynamicSelectModeColumns(AliasModeEnum AliasMode)
        {
            return GenerateModes(",\n\t", AliasMode, "");
        }
        protected virtual string TableName() => QueryBuilderModel.TableName;

        protected virtual string WhereStatement()
        {
            string WhereStatement = QueryBuilderModel.WhereCondition;

            if (!string.IsNullOrWhiteSpace(QueryBuilderModel.SourceFilterCondition))
            {
                // Strip the TO_CHAR function and keep only its parameter
                var SourceFilterConditionResult = Regex.Replace(QueryBuilderModel.SourceFilterCondition, @"TO_CHAR\(([^)]+)\)", match => match.Groups[1].Value)
                .Replace("IS EMPTY", _queryRunner.StringEmptyValue(true), StringComparison.OrdinalIgnoreCase)
                .Replace("IS NOT EMPTY", _queryRunner.StringEmptyValue(false), StringComparison.OrdinalIgnoreCase);

                WhereStatement = WhereStatement + " AND (" + SourceFilterConditionResult + ")";

            }

            return WhereStatement;
        }

        protected virtual string GroupByStatement()
        {
            return GetFirstColumnAndSecondColumn(false, AliasModeEnum.None);
        }

        protected virtual string HavingStatement()
        {
            return GenerateModes(" AND ", AliasModeEnum.None, "IS NOT NULL");
        }

        protected virtual string GenerateModes(string JoinString, AliasModeEnum AliasMode, string Condition)
        {
            if (AliasMode == AliasModeEnum.OnlyAlias)
            {
                return string.Join(JoinString, QueryBuilderModel.YAxises.Select(m => m.ColumnName));
            }
            else
                return string.Join(JoinString, QueryBuilderModel.YAxises.Select(m => _queryRunner.GenerateRoundFunction(_queryRunner.GenerateAggregateFunctionStatement(m.ColumnName, QueryBuilderModel.AggregationFunction), 2) + (AliasMode == AliasModeEnum.WithAlias ? " AS " + m.ColumnName : " ") + Condition));
        }
        protected virtual string GetFirstColumnAndSecondColumn(bool isSelect, AliasModeEnum AliasMode)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasMode));

            if (QueryBuilderModel.SecondXAxis is not null)
            {
                stringBuilder.Append(",\n\t");

                stringBuilder.Append(TryGetDateFormat(QueryBuilderModel.SecondXAxis, AliasMode));
            }
            else if (isSelect)
            {

                var Constant = AliasMode switch
                {
                    AliasModeEnum.None => $"'OneAxisMode'",
                    AliasModeEnum.WithAlias => $"'OneAxisMode' AS OneAxisMode",
                    AliasModeEnum.OnlyAlias => $"OneAxisMode",
                    _ => throw new NotSupportedException()
                };
                stringBuilder.Append($",\n\t{Constant}");
            }

            return stringBuilder.ToString();
        }
        /// <summary>
        /// For example if column is of date, we need to prepare it based upon user selection
        /// </summary>
        /// <param name="columnField"></param>
        /// <param name="AliasMode"></param>
        /// <returns></returns>
        protected string TryGetDateFormat(ColumnField columnField, AliasModeEnum AliasMode)
        {
            if (AliasMode == AliasModeEnum.OnlyAlias)
            {
                return columnField.ColumnType == FilterColumnTypeEnum.Date ? columnField.ColumnName : columnField.DescriptionColumnName ?? columnField.ColumnName; ;
            }
            else
            {
                var column = columnField.DescriptionColumnName ?? columnField.ColumnName; ;
                var AsStatement = columnField.DescriptionColumnName ?? columnField.ColumnName;

                if (columnField.ColumnType == FilterColumnTypeEnum.Date)
                {
                    column = _queryRunner.GenerateDateGroupingFormatStatement(columnField.ColumnName, QueryBuilderModel.DateGrouping);
                    AsStatement = columnField.ColumnName;
                }

                return AliasMode switch
                {
                    AliasModeEnum.None => column,
                    AliasModeEnum.WithAlias => column + " AS " + AsStatement,
                    _ => throw new NotSupportedException()
                };
            }

        }

        private string OrderByStatement(string ranking = "", string defaultOrder = "2")
        {
            var orderings = new List<string>();

            if (!string.IsNullOrWhiteSpace(ranking))
            {
                orderings.Add(ranking);
            }

            if (QueryBuilderModel.FirstXAxis.ColumnType == FilterColumnTypeEnum.Date)
            {
                var columnName = QueryBuilderModel.FirstXAxis.ColumnName;
                orderings.Add(_queryRunner.GetColumnDateComponent(columnName, QueryBuilderModel.DateGrouping));
            }

            // only when the chart groups by the second axis (a pie groups by the first alone)
            if (QueryBuilderModel.SecondXAxis?.ColumnType == FilterColumnTypeEnum.Date && GroupByStatement() != TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasModeEnum.None))
            {
                var columnName = QueryBuilderModel.SecondXAxis.ColumnName;
                orderings.Add(_queryRunner.GetColumnDateComponent(columnName, QueryBuilderModel.DateGrouping));
            }

            return orderings.Count > 0 ? string.Join(", ", orderings) : defaultOrder;
        }
    }
}
