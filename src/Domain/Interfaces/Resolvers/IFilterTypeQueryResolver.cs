/*
 * Builds query text for one filter type. Resolve works from the filter details, the prepared
 * values and keys strings and the data source, while ResolveHaving works from the raw filter
 * values.
 */
using System.Collections.Generic;
using System.Data.Common;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    public interface IFilterTypeQueryResolver
    {
        string Resolve(FilterDetailsDataDto filter, string values, string keys, DataSourceEnum dataSource);
        string ResolveHaving(FilterDetailsDataDto filter, List<FilterValueDto> filtersValues);
    }
}
