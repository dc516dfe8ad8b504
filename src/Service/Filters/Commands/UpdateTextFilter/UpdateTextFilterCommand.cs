using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Filters;
using MediatR;

namespace Dashboard.Backend.Service.Filters.Commands.UpdateTextFilter
{
    /// <summary>
    /// Carries the edited text filter together with the user id; it returns a BooleanDto.
    /// UserId becomes the filter's UpdatedBy.
    /// </summary>
    public record UpdateTextFilterCommand(NewTextFilterDto TextFilterDto, Guid UserId) : IRequest<BooleanDto>;

}
