/*
 * Describes one chart query: the data source, the table, a where condition and a source filter
 * condition, the two X axis columns, the Y axis columns, date grouping, aggregation, and a limit
 * on the result rows.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;
using System.Collections.Generic;

namespace Dashboard.Backend.Domain
{
    public class QueryBuilderDto
    {
        public DataSourceEnum DataSource { get; set; }
        public string TableName { get; set; }
        public string WhereCondition { get; set; }
        public ColumnField FirstXAxis { get; set; }
        public ColumnField SecondXAxis { get; set; }
        public List<ColumnField> YAxises { get; set; }
        public DateGroupingEnum DateGrouping { get; set; }
        public MeasureCalculationEnum AggregationFunction { get; set; }
        /// <summary>
        /// The names cross the types: LimitResultOperation holds a LimitResultModeEnum, while
        /// LimitResultMode holds a TopOptionModeEnum.
        /// </summary>
        public LimitResultModeEnum LimitResultOperation { get; set; }
        public TopOptionModeEnum LimitResultMode { get; set; }
        public int LimitRowCount { get; set; }
        public string SourceFilterCondition { get; set; }
    }
}
