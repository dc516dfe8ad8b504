/*
 * Asks for the filters on one control that a user can see in one filter mode.
 */
using Dashboard.Dto.SavedFilters;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Queries.GetSavedTableFilter
{
    public record GetSavedFilterQuery(Guid UserId, Guid ControlId, bool IsAdvancedFilter) : IRequest<List<SavedFilterDto>>;

    
}
