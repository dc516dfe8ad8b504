/*
 * Deletes a saved filter only when it exists and belongs to the requesting user; otherwise a plain
 * Exception is thrown before Delete runs.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.SavedFilters.Commands.DeleteSavedFilter
{

    public class DeleteSavedFilterCommandHandler : IRequestHandler<DeleteSavedFilterCommand, BooleanDto>
    {
        private readonly IRepository<SavedFilter> _savedTableFilterRepository;

        public DeleteSavedFilterCommandHandler(IRepository<SavedFilter> savedTableFilterRepository)
        {
            _savedTableFilterRepository = savedTableFilterRepository;
        }

        public async Task<BooleanDto> Handle(DeleteSavedFilterCommand request, CancellationToken cancellationToken)
        {

            var savedFilter = await _savedTableFilterRepository.FindByKey(request.Id);
            if (savedFilter == null)
            {
                throw new Exception("Errror saved filter was not found");
            }


            // IsPrivate is not consulted here, so even a public filter can be deleted only by its
            // creator.
            if (request.UserId != savedFilter.UserId)
            {
                throw new Exception("Error deleting saved filter");
            }


            await _savedTableFilterRepository.Delete(request.Id);

            // Success is always reported as true; failures surface as exceptions, never as
            // IsSuccess false.
            return new BooleanDto()
            {
                IsSuccess = true
            };



        }
    }
}
