/*
 * MediatR request naming the source component to copy and the English and Arabic names for the
 * copy.
 */
using Dashboard.Dto.AnalysisComponent;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DuplicateAnalysisComponent
{
    public record DuplicateAnalysisComponentQuery(string NameEn, string NameAr, Guid ComponentId) : IRequest<AnalysisComponentDto>;
}
