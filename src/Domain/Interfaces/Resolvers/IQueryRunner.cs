/*
 * Declares one contract for running database queries and for building query text. Callers pass a
 * data component or data source, filter values, final query text and a unit value, and get back a
 * QueryRunnerDto. Lower-level members run raw text against a connection string with name/value
 * parameters. In the region, each Generate member returns a fragment. Each Add member, and the ref
 * overload of GenerateRoundFunction, instead rewrites the caller's query variable in place.
 */
using Dashboard.Dto.Database;
using Dashboard.Backend.Domain.Models;

namespace Dashboard.Backend.Domain.Interfaces.Resolvers;

public interface IQueryRunner
{

        /// <summary>
        /// The two Run overloads take the same filters, query text, unit value and optional
        /// timeout. They differ only in whether the source is an IDataComponent or a DataSource.
        /// </summary>
        public Task<QueryRunnerDto> Run(
            IDataComponent item, 
            List<Dashboard.Dto.Filters.FilterValueDto> filters,
            string finalQuery,
            string unitValue,
            int timeOut = 0
        );

        /// <summary>
        /// The new() constraint lets an implementation create T instances itself. Parameters form a
        /// list, not a dictionary, so one name may appear twice.
        /// </summary>
        public Task<List<T>> ExcuteQueryTemp<T>(string query, string connectionString, List<KeyValuePair<string, object>> parameters) where T : new();

        public Task <List<Dictionary<string, object>>> ExcuteQuery(string query, string connectionString, List<KeyValuePair<string, object>> parameters);

        public Task<bool> Validate(IDataComponent item, List<Dashboard.Dto.Filters.FilterValueDto> filters, string finalQuery, string unitValue);

        /// <summary>
        /// Unlike the Excute members, this takes no parameter list, only the query text and the
        /// connection string.
        /// </summary>
        public Task<List<(string ColumnName, Type ColumnType)>> GetColumns(string finalQuery, string connectionString);

        public Task<QueryRunnerDto> Run(
            DataSource dataSource,
            List<Dashboard.Dto.Filters.FilterValueDto> filters,
            string finalQuery,
            string unitValue,
            int timeOut = 0
        );
        public Task<System.Data.DataTable> ExcuteQueryDataTable(string finalQuery, string connectionString, List<KeyValuePair<string, object>> parameters);
        #region Query Statements

        public string GenerateTopStatement(int NumberOfRows);
        public void AddTopStatement(ref string Query, int NumberOfRows);

        public string GenerateDateGroupingFormatStatement(string ColumnName, Models.Enums.DateGroupingEnum DateGrouping);
        public void AddDateGroupingFormatStatement(ref string Query, string ColumnName, Models.Enums.DateGroupingEnum DateGrouping);



        public string GenerateAggregateFunctionStatement(string ColumnName, Dashboard.Backend.Domain.Models.Enums.MeasureCalculationEnum AggregateFunction);
        public void AddAggregateFunctionStatement(ref string Query, string ColumnName, Dashboard.Backend.Domain.Models.Enums.MeasureCalculationEnum AggregateFunction);


        public string GenerateRoundFunction(string ColumnName, int Precision);
        public void GenerateRoundFunction(ref string Query, string ColumnName, int Precision);

        public string GenerateColumnName(string ColumnName);

        public string GetColumnDateComponent(string ColumnName);
        public string GetColumnDateComponent(string ColumnName, Dashboard.Backend.Domain.Models.Enums.DateGroupingEnum DateGrouping);

        public string GenerateDateComponentFromStringValue(string Value);

        public string GenerateInCondition(string identifierName, Dashboard.Backend.Domain.Models.Enums.FilterColumnTypeEnum columnType, List<string> streamTransactions);

        public string StringEmptyValue(bool IsEmpty);

        public void AddPagination(ref string Query, int Offset, int PageSize);
        public string GeneratePaginationStatement(int Offset, int PageSize);


        #endregion

}
