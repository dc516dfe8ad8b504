/*
 * Parameterless MediatR request whose handler returns the stream list as DynamicStreamDto items.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreams;

public record GetStreamsQuery : IRequest<List<DynamicStreamDto>>;
