/*
 * Request to delete the filter with Id on behalf of UserId.
 */
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Commands.DeleteSavedFilter
{
    public record DeleteSavedFilterCommand(Guid UserId, Guid Id) : IRequest<BooleanDto>;

}
