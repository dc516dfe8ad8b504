/*
 * Turns a multi-select filter's values into a condition. The first values "null" and "not null"
 * give IS NULL tests on the filter column. Anything else fills [value] and [key] in the configured
 * condition with the lists as given. The having part is always empty.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class MultiFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        string query = "";

        if (string.IsNullOrWhiteSpace(values)) return query;
        // Only the first comma-separated value is examined, with quote pairs removed and trailing
        // spaces trimmed: "''null'' , ''x''" yields "null".
        var firstValue = values.Split(',')[0];
        firstValue = firstValue.Replace("''", "");
        firstValue = firstValue.TrimEnd();
        query = firstValue switch
        {
            "null" => filter.FilterQuery.FilterColumn + " is null",
            "not null" => filter.FilterQuery.FilterColumn + " is not null",
            _ => filter.FilterQuery.QueryCondition.Replace("[value]", values).Replace("[key]", keys),
        };
        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }
}
