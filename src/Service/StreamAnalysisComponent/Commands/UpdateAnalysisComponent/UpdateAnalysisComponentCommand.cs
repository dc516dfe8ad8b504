/*
 * Defines a MediatR request that carries an analysis component's details DTO and expects an
 * AnalysisComponentDto as the response.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Dto.Filters;
using MediatR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.UpdateAnalysisComponent
{
    public record UpdateAnalysisComponentCommand(AnalysisComponentDetailsDto AnalysisComponent) : IRequest<AnalysisComponentDto>;
}
