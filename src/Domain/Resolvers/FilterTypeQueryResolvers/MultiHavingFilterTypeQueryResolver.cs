/*
 * Contributes only to a HAVING clause: Resolve always returns empty. ResolveHaving finds the value
 * entry whose Id matches the filter and joins the values of its pairs with AND.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class MultiHavingFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        return "";
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        string havingStatement = "";
        // No matching entry gives an empty string. Pair values are inserted as they are, so
        // "SUM(a) > 1" and "COUNT(b) > 2" give "SUM(a) > 1 AND COUNT(b) > 2 ".
        var filterValue = filtersValues.FirstOrDefault(f => f.Id == filter.Filter.Id);
        if (filterValue != null)
        {
            foreach (var selectKeyValue in filterValue.SelectKeyValue)
            {
                havingStatement += havingStatement == "" ? selectKeyValue.Value : string.Format(" AND {0} ", selectKeyValue.Value);
            }
        }
        return havingStatement;
    }
}
