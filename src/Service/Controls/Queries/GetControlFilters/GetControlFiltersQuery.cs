/*
 * Defines a MediatR request asking for one control's component filters.
 */
using Dashboard.Dto.Filters;
using MediatR;

namespace Dashboard.Backend.Service.Controls.Queries.GetControlFilters
{
    public record GetControlFiltersQuery(Guid ControlId):IRequest<List<GetComponentFilterDto>>;
}
