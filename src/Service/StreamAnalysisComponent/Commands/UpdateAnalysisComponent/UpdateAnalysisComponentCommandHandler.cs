/*
 * Applies an edit to an existing analysis component. The handler loads the entity by key together
 * with its dynamic stream and that stream's measures. It overwrites the names, chart, measure,
 * axis, grouping, filter, limit and display fields from the request DTO and replaces the stream
 * filters. It then saves and returns a short DTO describing the component. Any exception,
 * including the one for a missing component, is rethrown to the caller.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Dto.AnalysisComponent;
using MediatR;
using static Dashboard.Dto.Enums.GeneralEnums;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.UpdateAnalysisComponent
{
    public class UpdateAnalysisComponentCommandHandler : IRequestHandler<UpdateAnalysisComponentCommand, AnalysisComponentDto>
    {
        private readonly IRepository<Domain.Models.Components.AnalysisComponent> _analysisComponentRepository;

        public UpdateAnalysisComponentCommandHandler(IRepository<Domain.Models.Components.AnalysisComponent> analysisComponentRepository)
        {
            _analysisComponentRepository = analysisComponentRepository;
        }

        public async Task<AnalysisComponentDto> Handle(UpdateAnalysisComponentCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The second argument lists the navigation paths to load with the entity. None of
                // the related data loaded this way is read below.
                Domain.Models.Components.AnalysisComponent? component = await _analysisComponentRepository.FindByKey(request.AnalysisComponent.Id, "DynamicStream,DynamicStream.Measures");
                if (component == null)
                    throw new Exception("Error retrieving data");

                component.Name = request.AnalysisComponent.NameEn;
                component.NameAr = request.AnalysisComponent.NameAr;
                component.ChartType = request.AnalysisComponent.ChartType;
                component.MeasureCalculation = request.AnalysisComponent.MeasureCalculation;
                component.YAxisId = request.AnalysisComponent.YAxisId;
                component.FirstXAxisId = request.AnalysisComponent.FirstXAxisId;
                // An empty Guid sent for the second X axis means "no second axis" and is stored as
                // null. YAxisId and FirstXAxisId are copied exactly as sent.
                component.SecondXAxisId = request.AnalysisComponent.SecondXAxisId == Guid.Empty ? null : request.AnalysisComponent.SecondXAxisId;
                component.DateGrouping = request.AnalysisComponent.DateGrouping;
                component.Where = request.AnalysisComponent.Where;
                component.LimitResultMode = request.AnalysisComponent.LimitResultMode;
                component.LimitResultOperation = request.AnalysisComponent.LimitResultOperation;
                component.LimitRowCount = request.AnalysisComponent.LimitRowCount;
                component.FilterCondition = request.AnalysisComponent.FilterCondition;
                component.FilterConditionJson = request.AnalysisComponent.FilterConditionJson;
                component.Title = request.AnalysisComponent.Title;
                component.SubTitle = request.AnalysisComponent.Subtitle;
                component.Colors = request.AnalysisComponent.Colors;
                // The whole filter list is replaced with new StreamControlFilters objects built
                // from the request, so any filter left out of the request is dropped. If
                // StreamFilters is null, Select throws here, before anything is saved.
                component.StreamFilters = request.AnalysisComponent.StreamFilters.Select(f => new StreamControlFilters() { Id = f.Id, Values = f.Values, SelectKeyValue = f.SelectKeyValue, Type = f.Type}).ToList();

                await _analysisComponentRepository.SaveChangesAsync();

                return new AnalysisComponentDto
                {
                    Id = component.Id,
                    NameEn = component.Name,
                    NameAr = component.NameAr,
                    ChartType = component.ChartType
                };
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
