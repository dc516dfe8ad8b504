/*
 * Builds a text-filter condition from one or more comma-separated values. Each value becomes a
 * LIKE match on a text column or an equality on a numeric column, and several values are ORed
 * inside parentheses. Null or empty input gives an empty condition, and the having part is always
 * empty.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using System.Globalization;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class NewTextFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        string query = "";
        if (string.IsNullOrEmpty(values))
        {
            return "";
        }

        // Blank pieces are skipped, and " OR " is added only after something has been written and
        // before a non-blank piece. So "a,,b" gives "(c LIKE '%a%' OR c LIKE '%b%')", ",a" gives
        // "(c LIKE '%a%')", and all-blank input gives "".
        if (values.Contains(","))
        {
            var valueSplit = values.Split(",");
            query += "(";
            for (int i = 0; i < valueSplit.Length; i++)
            {
                if (!string.IsNullOrEmpty(valueSplit[i].Trim()))
                    query += TextExpression(filter, valueSplit[i]);
                if (i != valueSplit.Length - 1 && query != "(" && !string.IsNullOrEmpty(valueSplit[i + 1].Trim()))
                    query += " OR ";
            }

            if (query != "(")
                query += ")";
            else
                query = "";
        }
        else
        {
            query = TextExpression(filter, values);
        }

        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }

#region Helpers
    /// <summary>
    /// On a Text column the value is trimmed, its quotes doubled and wrapped in LIKE '%…%', so
    /// "O'Neil" gives c LIKE '%O''Neil%'. On a Number column the trimmed value must parse as an
    /// invariant decimal, exponent allowed, or ArgumentException is thrown. Any other column type
    /// gives "".
    /// </summary>
    static string TextExpression(FilterDetailsDataDto filter, string values)
    {
        string tempQuery = string.Empty;
        if (((TextFilter)filter.Filter).ColumnType == FilterColumnTypeEnum.Text)
        {
            tempQuery = ((TextFilter)filter.Filter).ColumnName + " LIKE '%" + (values.Trim().Replace("'", "''")) + "%'";
        }
        else if (((TextFilter)filter.Filter).ColumnType == FilterColumnTypeEnum.Number)
        {
            var number = values.Trim();
            if (!decimal.TryParse(number, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _))
                throw new ArgumentException("The filter value is not a number.", nameof(values));
            tempQuery = ((TextFilter)filter.Filter).ColumnName + " = " + number;
        }

        return tempQuery;
    }
#endregion
}
