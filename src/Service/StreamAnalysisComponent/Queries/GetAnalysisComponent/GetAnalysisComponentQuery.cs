/*
 * Loads one analysis component by its Guid through the repository and returns its editable details
 * as an AnalysisComponentDetailsDto. The query record is dispatched through MediatR to the
 * handler, which uses the repository injected in its constructor. Before mapping, the handler
 * clears the entity's Where value and saves, so each read also writes to the store. Missing
 * optional values are replaced with empty defaults in the returned DTO.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Dto.Filters;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetAnalysisComponent
{
    public record GetAnalysisByComponentIdQuery(Guid Id) : IRequest<AnalysisComponentDetailsDto>;
    public class GetAnalysisByComponentIdQueryHandler : IRequestHandler<GetAnalysisByComponentIdQuery, AnalysisComponentDetailsDto>
    {
        private readonly IRepository<AnalysisComponent> _analysisComponentRepository;
        public GetAnalysisByComponentIdQueryHandler(IRepository<AnalysisComponent> analysisComponentRepository)
        {
            _analysisComponentRepository = analysisComponentRepository;
        }
        public async Task<AnalysisComponentDetailsDto> Handle(GetAnalysisByComponentIdQuery request, CancellationToken cancellationToken)
        {
            // When no row matches, the check below throws a plain Exception with the message
            // "Error database" instead of returning null to the caller.
            var analysisComponent = await _analysisComponentRepository.FindByKey(request.Id);
            if (analysisComponent == null)
            {
                throw new Exception("Error database");
            }
            // The cleared Where value is persisted before the DTO is built, so the change is
            // stored even though Where is not part of the returned details.
            analysisComponent.Where = null;
            await _analysisComponentRepository.SaveChangesAsync();
            // DynamicStreamId reads .Value on a nullable, so a component with no stream throws
            // InvalidOperationException here. SecondXAxisId falls back to Guid.Empty, and null
            // Colors or StreamFilters become empty lists. Each filter is copied field by field
            // into a FilterValueDto.
            return new AnalysisComponentDetailsDto()
            {
                Id = analysisComponent.Id,
                NameEn = analysisComponent.Name,
                NameAr = analysisComponent.NameAr,
                DynamicStreamId = analysisComponent.DynamicStreamId!.Value,
                SecondXAxisId = analysisComponent.SecondXAxisId ?? Guid.Empty,
                FirstXAxisId = analysisComponent.FirstXAxisId,
                YAxisId = analysisComponent.YAxisId,
                ChartType = analysisComponent.ChartType,
                DateGrouping = analysisComponent.DateGrouping,
                LimitResultMode = analysisComponent.LimitResultMode,
                LimitResultOperation = analysisComponent.LimitResultOperation,
                LimitRowCount = analysisComponent.LimitRowCount,
                FilterConditionJson = analysisComponent.FilterConditionJson,
                FilterCondition = analysisComponent.FilterCondition,
                MeasureCalculation = analysisComponent.MeasureCalculation,
                Colors = analysisComponent.Colors ?? new List<string>(),
                Title = analysisComponent.Title,
                Subtitle = analysisComponent.SubTitle,
                StreamFilters = analysisComponent.StreamFilters?.Select(f => new FilterValueDto()
                {
                    Id = f.Id,
                    Values = f.Values,
                    SelectKeyValue = f.SelectKeyValue,
                    Type = f.Type
                }).ToList()?? new List<FilterValueDto>()
            };
        }
    }
}
