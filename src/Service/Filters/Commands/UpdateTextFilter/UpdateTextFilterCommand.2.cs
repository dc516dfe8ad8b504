using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Filters;
using MediatR;

namespace Dashboard.Backend.Service.Filters.Commands.UpdateTextFilter;
/// <summary>
/// UserId becomes the filter's UpdatedBy.
/// </summary>
public record UpdateTextFilterCommand(
    NewTextFilterDto TextFilterDto,
    Guid UserId
) : IRequest<BooleanDto>
{
}
