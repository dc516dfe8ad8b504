/*
 * Request record that carries a stream definition and asks for the created stream back.
 */
using Dashboard.Dto.DynamicStream;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.CreateStream
{
    public record CreateStreamCommand(DynamicStreamDetailsDto stream) : IRequest<DynamicStreamDto>;
}
