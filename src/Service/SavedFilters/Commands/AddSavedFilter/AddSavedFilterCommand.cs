/*
 * Request pairing a user id with new filter details, answered with a SavedFilterDto.
 */
using Dashboard.Dto.SavedFilters;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Commands.AddSavedFilter
{
    public record AddSavedFilterCommand(Guid UserId, NewSavedFilterDto SavedFilter) : IRequest<SavedFilterDto>;


}
