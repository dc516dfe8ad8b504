/*
 * Handles the delete request as a soft delete. It loads the component by key, marks it deleted
 * with a local timestamp and saves the change. Success or failure is reported through BooleanDto
 * instead of an exception.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DeleteAnalysisComponent
{
    public class DeleteAnalysisComponentCommandHandler : IRequestHandler<DeleteAnalysisComponentCommand, BooleanDto>
    {
        private readonly IRepository<Domain.Models.Components.AnalysisComponent> _analysisComponentRepository;

        public DeleteAnalysisComponentCommandHandler(IRepository<Domain.Models.Components.AnalysisComponent> analysisComponentRepository)
        {
            _analysisComponentRepository = analysisComponentRepository;
        }

        public async Task<BooleanDto> Handle(DeleteAnalysisComponentCommand request, CancellationToken cancellationToken)
        {
            try
            {

                var analysisComponent = await _analysisComponentRepository.FindByKey(request.Id);
                if (analysisComponent == null)
                    throw new Exception("Error deleting component");

                // The record is kept. Only IsDeleted and DeletedDate change before
                // SaveChangesAsync persists them.
                analysisComponent.IsDeleted = true;
                analysisComponent.DeletedDate = DateTime.Now;

                await _analysisComponentRepository.SaveChangesAsync();

                return new BooleanDto() { IsSuccess = true };
            }
            catch
            {
                // Every exception becomes IsSuccess = false, including the one thrown for a
                // missing key, so a caller cannot tell "not found" apart from a failed save.
                return new BooleanDto() { IsSuccess = false };
            }
        }
    }
}
