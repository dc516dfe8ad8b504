/*
 * MediatR request carrying a stream id; its handler returns a DynamicStreamDetailsDto.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Queries.GetStreamDetails;

public record GetStreamsDetailsQuery(Guid Id):IRequest<DynamicStreamDetailsDto>;
