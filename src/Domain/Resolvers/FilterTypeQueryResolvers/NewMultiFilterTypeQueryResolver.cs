using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;
using System.Linq;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class NewMultiFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        string query = "";

        if (string.IsNullOrWhiteSpace(values)) return query;

        var normalizedValue = values;
        if (((MultiSelectFilter)filter.Filter).ValueTargetColumnType == FilterColumnTypeEnum.Text)
        {
            normalizedValue = String.Join(",", values.Split(',').Select(x => "'" + x.Replace("'", "''") + "'"));
        }

        var normalizedKey = keys;
        if (((MultiSelectFilter)filter.Filter).IdTargetColumnType == FilterColumnTypeEnum.Text)
        {
            normalizedKey = String.Join(",", keys.Split(',').Select(x => "'" + x.Replace("'", "''") + "'"));
        }
        
        query = $"({((MultiSelectFilter)filter.Filter).TargetColumnId} IN ({normalizedKey}) Or {((MultiSelectFilter)filter.Filter).TargetColumnValue} IN ({normalizedValue}))";
        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }
}
