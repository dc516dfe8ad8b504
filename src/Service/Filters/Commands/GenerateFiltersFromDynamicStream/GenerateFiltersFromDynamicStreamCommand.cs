/*
 * MediatR request naming a dynamic stream and optional source stream, answered with BooleanDto.
 */
using System;
using MediatR;
using Dashboard.Dto.ApiResponse;
namespace Dashboard.Backend.Service.Filters.Commands.GenerateFiltersFromDynamicStream;

public record GenerateFiltersFromDynamicStreamCommand(Guid DynamicStreamId, Guid? SourceStreamId = null) : IRequest<BooleanDto>
{

}
