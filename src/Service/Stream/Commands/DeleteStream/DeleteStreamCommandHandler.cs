/*
 * Handles stream deletion by passing the id to the stream repository and wrapping its boolean
 * result in a BooleanDto. Any exception from the repository is caught and reported as IsSuccess
 * false, so callers see a failed delete rather than an error.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.DeleteStream
{
    public class DeleteStreamCommandHandler : IRequestHandler<DeleteStreamCommand, BooleanDto>
    {

        private readonly IDynamicStreamRepository _dynamicStreamRepository;
        public DeleteStreamCommandHandler(
            IDynamicStreamRepository dynamicStreamRepository
            )
        {
            _dynamicStreamRepository = dynamicStreamRepository;
        }

        public async Task<BooleanDto> Handle(DeleteStreamCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The repository's own result decides success, so a missing id reports whatever
                // DeleteById returns.
                var isDeleted = await _dynamicStreamRepository.DeleteById(request.ID);
                return new BooleanDto()
                {
                    IsSuccess = isDeleted
                };
            }
            catch
            {
                // Every exception type lands here, and its details are not kept in the response.
                return new BooleanDto()
                {
                    IsSuccess = false
                };
            }

        }
    }
}
