/*
 * Copies an existing analysis component under new English and Arabic names. The handler first
 * validates the names and the source key, then loads the source by key. It builds a new entity
 * with a fresh Guid that takes the source's chart, axis, data source, grouping, filter, limit and
 * display settings. It inserts that entity and returns a short DTO describing the copy. Stream
 * filters are not copied, so the copy starts with an empty list.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.AnalysisComponent;
using MediatR;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DuplicateAnalysisComponent
{
    public class DuplicateAnalysisComponentHandler : IRequestHandler<DuplicateAnalysisComponentQuery, AnalysisComponentDto>
    {
        private readonly IRepository<Domain.Models.Components.AnalysisComponent> _analysisComponentRepository;

        public DuplicateAnalysisComponentHandler(IRepository<Domain.Models.Components.AnalysisComponent> analysisComponentRepository)
        {
            _analysisComponentRepository = analysisComponentRepository;
        }
        public async Task<AnalysisComponentDto> Handle(DuplicateAnalysisComponentQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // Both names must be non-null and non-empty. A name made only of whitespace passes
                // this check.
                if (string.IsNullOrEmpty(request.NameEn) || string.IsNullOrEmpty(request.NameAr))
                    throw new Exception("Please provide valid names for the duplicate analysis");

                // Guid.Empty is rejected before any lookup, so no repository call is made for it.
                if (request.ComponentId == Guid.Empty)
                    throw new Exception("Please choose an analysis to duplicate");

                Domain.Models.Components.AnalysisComponent? component = await _analysisComponentRepository.FindByKey(request.ComponentId);
                if (component == null)
                    throw new Exception("Error retrieving data");

                // IsActive and IsDeleted are copied as they are, so duplicating a soft-deleted
                // source produces a copy that is already flagged deleted.
                var newComponent = new Domain.Models.Components.AnalysisComponent()
                {
                    Id = Guid.NewGuid(),
                    Name = request.NameEn,
                    NameAr = request.NameAr,
                    ChartType = component.ChartType,
                    Code = component.Code,
                    ComponentType = component.ComponentType,
                    ControlId = component.ControlId,
                    DataSourceId = component.DataSourceId,
                    DataSourceEnum = component.DataSourceEnum,
                    SecondXAxisId = component.SecondXAxisId,
                    DateGrouping = component.DateGrouping,
                    FirstXAxisId = component.FirstXAxisId,
                    DynamicStreamId = component.DynamicStreamId,
                    IsActive = component.IsActive,
                    IsDeleted = component.IsDeleted,
                    IsQueryDependent = component.IsQueryDependent,
                    YAxis = component.YAxis,
                    MeasureCalculation = component.MeasureCalculation,
                    YAxisId = component.YAxisId,
                    Width = component.Width,


                    Where = component.Where,
                    LimitResultMode = component.LimitResultMode,
                    LimitResultOperation = component.LimitResultOperation,
                    LimitRowCount = component.LimitRowCount,
                    FilterConditionJson = component.FilterConditionJson,
                    FilterCondition = component.FilterCondition,
                    Title = component.Title,
                    SubTitle = component.SubTitle, 
                    Colors = component.Colors,
                    StreamFilters = []
                };

                // Insert is the only persistence call here. No separate SaveChangesAsync follows,
                // unlike in the update and delete handlers.
                await _analysisComponentRepository.Insert(newComponent);

                return new AnalysisComponentDto
                {
                    Id = newComponent.Id,
                    NameEn = newComponent.Name,
                    NameAr = newComponent.NameAr,
                    ChartType = newComponent.ChartType
                };
            }
            catch (Exception ex)
            {
                // Validation and lookup exceptions reach the MediatR caller unchanged, with their
                // original stack trace.
                throw;
            }
        }
    }
}
