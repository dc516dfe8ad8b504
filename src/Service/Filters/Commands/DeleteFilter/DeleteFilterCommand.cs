/*
 * MediatR request that names the filter to delete by Guid and is answered with a BooleanDto.
 */
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.Filters.Commands.DeleteFilter;

public record DeleteFilterCommand(Guid FilterId) : IRequest<BooleanDto>;
