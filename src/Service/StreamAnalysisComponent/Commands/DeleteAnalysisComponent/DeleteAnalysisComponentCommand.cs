/*
 * MediatR request that carries only the key of the analysis component to delete and is answered
 * with a BooleanDto.
 */
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Enums;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DeleteAnalysisComponent
{
    public record DeleteAnalysisComponentCommand(Guid Id) : IRequest<BooleanDto>;
}
