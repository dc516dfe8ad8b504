/*
 * Turns a component's filter values into a three-part result of a string, a string list and a
 * string, for a given data source and an optional advanced filter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Filters;
using Dashboard.Dto.Filters.AdvancedFilters;

namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    public interface IFilterResolver
    {
        Task<(string, List<string>, string)> Resolve(Component component, List<FilterValueDto> filtersValues,
            DataSourceEnum dataSource, AdvancedFilterDto advancedFilter = null);
    }
}
