/*
 * Creates a chart analysis component bound to a dynamic stream. The stream is read first so its
 * data source can be copied onto the component. The component is then inserted and a short DTO is
 * returned. Every component is placed on the shared dashboard control with fixed defaults rather
 * than values from the request.
 */
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.AnalysisComponent;
using MediatR;
using Microsoft.Extensions.Options;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Commands.CreateAnalysisComponent
{
    public class CreateAnalysisComponentHandler : IRequestHandler<CreateAnalysisComponentCommand, AnalysisComponentDto>
    {
        private readonly IRepository<AnalysisComponent> _analysisComponentRepository;
        private readonly IOptions<DashboardSettings> _appSettings;
        private readonly IDynamicStreamRepository _dynamicStreamRepository;

        public CreateAnalysisComponentHandler(
            IRepository<AnalysisComponent> analysisComponentRepository,
            IDynamicStreamRepository dynamicStreamRepository,
            IOptions<DashboardSettings> appSettingsOptions)
        {
            _analysisComponentRepository = analysisComponentRepository;
            _dynamicStreamRepository = dynamicStreamRepository;
            _appSettings = appSettingsOptions;
        }

        public async Task<AnalysisComponentDto> Handle(CreateAnalysisComponentCommand request, CancellationToken cancellationToken)
        {
            // The stream and its DataSource must both be non-null, because DataSourceId and
            // DataSource.DataSourceEnum are read from them below.
            var dataStream = await _dynamicStreamRepository.GetById(request.DynamicStreamId);

            // Id comes from Guid.NewGuid, so it is known before Insert. ChartType is a plain cast,
            // which keeps any numeric value whether or not it names a ChartTypeEnum member. Order,
            // IsQueryDependent and ControlId are fixed values, not taken from the request.
            var newAnalysisComponent = new AnalysisComponent
            {
                Id = Guid.NewGuid(),
                Name = request.ComponentNameEn,
                NameAr = request.ComponentNameAr,
                DynamicStreamId = request.DynamicStreamId,
                ChartType = (ChartTypeEnum)request.ChartType,
                ControlId = StaticData.DashboardCommonControlId,
                ComponentType = ComponentTypeEnum.Chart,
                DataSourceId = dataStream.DataSourceId,
                DataSourceEnum = dataStream.DataSource.DataSourceEnum,
                Order = 1,
                IsQueryDependent = true,
                IsDeleted = false,
                StreamFilters = []
            };

            await _analysisComponentRepository.Insert(newAnalysisComponent);

            // Only the id, both names and the chart type are returned.
            return new AnalysisComponentDto
            {
                Id = newAnalysisComponent.Id,
                NameEn = newAnalysisComponent.Name,
                NameAr = newAnalysisComponent.NameAr,
                ChartType = newAnalysisComponent.ChartType
            };
        }
    }

}
