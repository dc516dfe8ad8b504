/*
 * Fills the filter's configured condition once per comma-separated value, trimming each value and
 * doubling its single quotes. Several values are ORed inside parentheses, with blank pieces
 * skipped; null or empty input gives "", and the having part is always empty.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

public class TextFilterTypeQueryResolver : IFilterTypeQueryResolver
{
    public string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource)
    {
        string query = "";
        values ??= "";
        if (string.IsNullOrEmpty(values))
        {
            return "";
        }

        // Condition "name = '[value]'" with "a, b" gives "(name = 'a' OR name = 'b')"; all-blank
        // pieces such as " , " give "".
        if (values.Contains(","))
        {
            var valueSplit = values.Split(",");
            query += "(";
            for (int i = 0; i < valueSplit.Length; i++)
            {
                if (!string.IsNullOrEmpty(valueSplit[i].Trim()))
                    query += filter.FilterQuery.QueryCondition.Replace("[value]", (valueSplit[i].Trim().Replace("'", "''")));
                if (i != valueSplit.Length - 1 && query != "(" && !string.IsNullOrEmpty(valueSplit[i + 1].Trim()))
                    query += " OR ";
            }

            if (query != "(")
                query += ")";
            else
                query = "";
        }
        else
            query = filter.FilterQuery.QueryCondition.Replace("[value]", (values.Trim().Replace("'", "''")));

        return query;
    }

    public string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues)
    {
        return "";
    }
}
