using Dashboard.Backend.Domain.DtoMapping;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.AnalysisComponent;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetStreamAnalysisComponents;

/// <summary>
/// Get all stream analysis component query.
/// </summary>
/// <param name="streamID">The guid of the stream the components belong to.</param>
public record GetStreamAnalysisComponentsQuery(Guid streamID) : IRequest<List<AnalysisComponentDto>>;
