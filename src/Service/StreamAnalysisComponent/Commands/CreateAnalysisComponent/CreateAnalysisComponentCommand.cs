/*
 * MediatR request to create an analysis component on a dynamic stream, with Arabic and English
 * names and a chart type.
 */
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Dto.Enums;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.CreateAnalysisComponent
{
    public record CreateAnalysisComponentCommand(Guid DynamicStreamId, string ComponentNameAr, string ComponentNameEn, ChartTypeEnumDto ChartType) : IRequest<AnalysisComponentDto>;
}
