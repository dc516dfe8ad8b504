/*
 * Builds a condition that matches rows by either the id column or the value column of a
 * multi-select filter. Keys fill the id column's IN list and values fill the value column's list,
 * each rendered by that column's configured type. Blank values give an empty condition; the having
 * part is always empty.
 */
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

        var normalizedValue = InList(values, ((MultiSelectFilter)filter.Filter).ValueTargetColumnType);
        var normalizedKey = InList(keys, ((MultiSelectFilter)filter.Filter).IdTargetColumnType);
        
        // With id column Id of a number type and value column Name of Text type, keys "1,2" and
        // values "a,b" give "(Id IN (1,2) Or Name IN ('a','b'))".
        query = $"({((MultiSelectFilter)filter.Filter).TargetColumnId} IN ({normalizedKey}) Or {((MultiSelectFilter)filter.Filter).TargetColumnValue} IN ({normalizedValue}))";
        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }

    // The IN list of a column: text values quoted, their quotes doubled; a value of any other
    // column only as a number.
    static string InList(string list, FilterColumnTypeEnum columnType) =>
        String.Join(",", list.Split(',').Select(x => columnType == FilterColumnTypeEnum.Text ? "'" + x.Replace("'", "''") + "'" : Number(x)));

    /// <summary>
    /// Trims, then accepts only text that parses as an invariant-culture decimal with sign, point
    /// and exponent allowed, such as "1.5" or "-2e3"; "abc" throws ArgumentException.
    /// </summary>
    static string Number(string value)
    {
        var number = value.Trim();
        if (!decimal.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            throw new ArgumentException("The filter value is not a number.", nameof(value));
        return number;
    }
}
