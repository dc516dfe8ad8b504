/*
 * Request record that deletes a stream by id and reports success.
 */
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.DeleteStream
{
    public record DeleteStreamCommand(Guid ID) : IRequest<BooleanDto>;
}
