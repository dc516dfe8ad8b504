/*
 * Fills the filter's configured condition with a single value: [value] becomes the trimmed value
 * with single quotes doubled. Null or empty values give an empty condition, and the having part is
 * always empty; "c = '[value]'" with "it's" gives "c = 'it''s'".
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class OtherFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        values ??= "";
        if (string.IsNullOrEmpty(values))
        {
            return "";
        }

        return filter.FilterQuery.QueryCondition.Replace("[value]", (values.Trim().Replace("'", "''")));
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }

}
