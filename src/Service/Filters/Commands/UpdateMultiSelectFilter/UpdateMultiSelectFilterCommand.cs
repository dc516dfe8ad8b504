/*
 * MediatR request that carries an edited multi-select filter and the acting user's id; its handler
 * answers with a BooleanDto.
 */
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Filters;
using MediatR;

namespace Dashboard.Backend.Service.Filters.Commands.UpdateMultiSelectFilter;

public record UpdateMultiSelectFilterCommand(NewMultiSelectFilterDto MultiSelectDto, Guid UserId) : IRequest<BooleanDto>;
