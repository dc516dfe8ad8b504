/*
 * MediatR request carrying a stream id; its handler returns a DynamicStreamDto.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreamMinimal;

public record GetStreamMinimalQuery(Guid Id):IRequest<DynamicStreamDto>;
