/*
 * Builds a date comparison for a date filter. The runner for the data source renders the filter's
 * column and the given value as date expressions. These are joined by a [[operator]] marker, which
 * the filter's date condition then replaces with >, >=, <, <= or =. Null or empty values give an
 * empty condition, and the having part is always empty.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;
using System;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

internal class NewDateFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        string query = "";
        values ??= "";
        if (string.IsNullOrEmpty(values))
        {
            return "";
        }

        // The runner comes from the static StaticData.QueryRunnerStrategy, chosen by the data
        // source passed in rather than by an injected strategy.
        IQueryRunner? queryExecutor = StaticData.QueryRunnerStrategy.Create(dataSource);
        // The filter must be a DateFilter, or the cast throws.
        string normalizedValue = queryExecutor.GetColumnDateComponent(((DateFilter)filter.Filter).ColumnName)
                                 + " [[operator]] "
                                 + queryExecutor.GenerateDateComponentFromStringValue(values);
        // A date condition outside these five leaves query empty, so no condition is produced.
        switch (((DateFilter)filter.Filter).DateCondition)
        {
            case DateConditionEnum.GreaterThan:
                query = normalizedValue.Replace("[[operator]]", ">");
                break;

            case DateConditionEnum.GreaterThanEqual:
                query = normalizedValue.Replace("[[operator]]", ">=");
                break;

            case DateConditionEnum.LessThan:
                query = normalizedValue.Replace("[[operator]]", "<");
                break;

            case DateConditionEnum.LessThanEqual:
                query = normalizedValue.Replace("[[operator]]", "<=");
                break;

            case DateConditionEnum.Equal:
                query = normalizedValue.Replace("[[operator]]", "=");
                break;
        }

        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }
}
