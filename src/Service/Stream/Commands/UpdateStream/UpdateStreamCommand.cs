/*
 * Request carrying an edited stream's details, answered with the resulting stream DTO.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.UpdateStream
{
    public record UpdateStreamCommand(DynamicStreamDetailsDto stream) : IRequest<global::Dashboard.Dto.DynamicStream.DynamicStreamDto> { }
}
