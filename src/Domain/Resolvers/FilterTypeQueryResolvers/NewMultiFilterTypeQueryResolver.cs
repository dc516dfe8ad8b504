using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;
using System.Linq;
using System.Globalization;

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
        else
        {
            normalizedValue = String.Join(",", values.Split(',').Select(Number));
        }

        var normalizedKey = keys;
        if (((MultiSelectFilter)filter.Filter).IdTargetColumnType == FilterColumnTypeEnum.Text)
        {
            normalizedKey = String.Join(",", keys.Split(',').Select(x => "'" + x.Replace("'", "''") + "'"));
        }
        else
        {
            normalizedKey = String.Join(",", keys.Split(',').Select(Number));
        }
        
        query = $"({((MultiSelectFilter)filter.Filter).TargetColumnId} IN ({normalizedKey}) Or {((MultiSelectFilter)filter.Filter).TargetColumnValue} IN ({normalizedValue}))";
        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }

    // A value of a column that is not text goes into the IN list only as a number.
    static string Number(string value)
    {
        var number = value.Trim();
        if (!decimal.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            throw new ArgumentException("The filter value is not a number.", nameof(value));
        return number;
    }
}
