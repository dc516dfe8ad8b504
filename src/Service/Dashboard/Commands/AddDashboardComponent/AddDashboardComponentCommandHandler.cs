/*
 * Links a component of a control to a dashboard and records the filters that apply to it. Handle
 * first checks that the dashboard and control exist and that the link is new. For an analysis
 * component it turns the stream filters into a where clause and stores a GeneralComponent copy
 * whose query carries that clause, and that copy is what gets linked. The DashboardComponent row
 * is inserted before any filter rows because AddDynamicStreamFilters and both filter loops need
 * its Id. The dashboard is stamped as updated last.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Filters;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dashboard.Backend.Service.Dashboard.Commands.AddDashboardComponent
{
    public class AddDashboardComponentCommandHandler : IRequestHandler<AddDashboardComponentCommand, BooleanDto>
    {
        private readonly IRepository<ComponentFilter> _componentFilterRepository;
        private readonly IRepository<Component> _componentRepository;
        /// <summary>
        /// Same entity type as _componentFilterRepository but filled from a separate constructor
        /// argument; AddDynamicStreamFilters inserts its new ComponentFilter rows through this one.
        /// </summary>
        private readonly IRepository<ComponentFilter> _componentFiltersRepository;
        private readonly IRepository<ControlFilter> _controlFilterRepository;

        private readonly IControlRepository _controlRepository;
        private readonly IFilterResolver _filterResolver;
        private readonly IRepository<DashboardComponentFilter> _dashboardComponentFilterRepository;
        private readonly IRepository<DashboardComponent> _dashboardComponentRepository;
        private readonly IRepository<DashBoardEntity> _dashboardRepository;
        private readonly IFilterRepository _filterRepository;
        private readonly IRepository<GeneralComponent> _generalComponentRepository;

        public AddDashboardComponentCommandHandler(IRepository<DashBoardEntity> dashboardRepository,
            IRepository<DashboardComponent> dashboardComponentRepository,
            IRepository<DashboardComponentFilter> dashboardComponentFilterRepository,
            IRepository<Component> componentRepository,
             IRepository<ComponentFilter> componentFilterRepository,
             IRepository<ControlFilter> controlFilterRepository,
             IControlRepository controlRepository,
             IRepository<GeneralComponent> generalComponentRepository,
             IFilterRepository filterRepository,
             IFilterResolver filterResolver,
              IRepository<ComponentFilter> componentFiltersRepository)
        {

            _dashboardRepository = dashboardRepository;
            _dashboardComponentRepository = dashboardComponentRepository;
            _dashboardComponentFilterRepository = dashboardComponentFilterRepository;
            _componentRepository = componentRepository;
            _componentFilterRepository = componentFilterRepository;
            _controlFilterRepository = controlFilterRepository;
            _controlRepository = controlRepository;
            _generalComponentRepository = generalComponentRepository;
            _filterRepository = filterRepository;
            _filterResolver = filterResolver;
            _componentFiltersRepository = componentFiltersRepository;
        }

        public async Task<BooleanDto> Handle(AddDashboardComponentCommand request, CancellationToken cancellationToken)
        {
            // A missing dashboard throws, but a missing control returns null, so callers can get
            // null instead of a BooleanDto.
            var dashboard = await _dashboardRepository.FindByKey(request.DashboardId);

            if (dashboard is null)
            {
                throw new Exception("Dashboard not found");
            }
            var control = await _controlRepository.GetById(request.ControlId, false);
            if (control is null)
            {
                return null;
            }

            // Looks up by the requested component id within this dashboard; any match rejects the
            // request before anything is written.
            var dashboardComponent = await _dashboardComponentRepository.FindBy(x => x.ComponentId == request.ComponetId && x.DashboardId == request.DashboardId);
            if (dashboardComponent.Count != 0)
            {
                throw new Exception("Component is already exist in the Dashboard");
            }

            // The control resolves the component itself, using the control repository to load it.
            var component = await control.GetComponentById(request.ComponetId, _controlRepository);
            // Stays null for non-analysis components, which makes AddDynamicStreamFilters return
            // at once.
            Guid? dynamicStreamId = default;
            if (component is AnalysisComponent analysisComponent)
            {
                dynamicStreamId = analysisComponent.DynamicStreamId;


                // Each saved stream filter becomes a FilterValueDto marked as not on-the-run; null
                // StreamFilters resolve as an empty list, and only the where part of the result is
                // used below.
                var (whereStatement, selectStatements, havingStatement) =
                     await _filterResolver.Resolve(analysisComponent,
                         analysisComponent.StreamFilters?.Select(x => new FilterValueDto
                         {
                             Id = x.Id,
                             Type = x.Type,
                             Values = x.Values,
                             SelectKeyValue = x.SelectKeyValue,
                             IsOnTheRunFilter = false
                         }).ToList() ?? new List<FilterValueDto>(),
                         analysisComponent.DataSourceEnum
                         );

                // The resolved clause is added after the "[where]" marker, and the marker is kept
                // in the text. For example "SELECT ... [where]" becomes "SELECT ... [where] AND
                // <clause>".
                var query = analysisComponent.GetQuery();
                query = query.Replace("[where]", "[where] AND " + whereStatement);

                // Snapshot of the analysis component under a fresh Id, with the filtered query and
                // the chart configuration built by GetChartConfiguration.
                var newComponent = new GeneralComponent
                {
                    DataSourceId = analysisComponent.DataSourceId,
                    DataSourceEnum = analysisComponent.DataSourceEnum,
                    ControlId = analysisComponent.ControlId,
                    Id = Guid.NewGuid(),
                    Name = analysisComponent.Name,
                    NameAr = analysisComponent.NameAr,
                    ChartType = analysisComponent.ChartType,
                    Code = analysisComponent.Code,
                    IsQueryDependent = analysisComponent.IsQueryDependent,
                    Query = query,
                    Order = analysisComponent.Order,
                    IsDeleted = analysisComponent.IsDeleted,
                    Configuration = analysisComponent.GetChartConfiguration(),
                    Title = analysisComponent.Title,
                    SubTitle = analysisComponent.SubTitle,
                    Width = analysisComponent.Width,
                    ComponentType = analysisComponent.ComponentType
                };

                await _generalComponentRepository.Insert(newComponent);

                newComponent.DataSource = analysisComponent.DataSource;

                // From here on the dashboard links to the stored copy, so
                // newDashboardComponent.ComponentId is the copy's Id, not request.ComponetId.
                component = newComponent;
            }
            var newDashboardComponent = new DashboardComponent()
            {
                Id = Guid.NewGuid(),
                ComponentId = component.Id,
                DashboardId = request.DashboardId,
                SwitchConfiguration = request.SwitchConfiguration
            };

            // Must be inserted before the filter rows below, which point to its Id.
            await _dashboardComponentRepository.Insert(newDashboardComponent);


            await AddDynamicStreamFilters(request, dynamicStreamId, newDashboardComponent);

            // Filters are looked up by the requested component id, not the copy's Id; a null
            // result is treated as no filters.
            var componentFilters = await control.GetComponentFilters(request.ComponetId, _filterRepository);
            foreach (var filter in componentFilters ?? new List<ComponentFilter>())
            {
                var newDashboardComponentFilter = new DashboardComponentFilter()
                {
                    Id = Guid.NewGuid(),
                    DashboardComponentId = newDashboardComponent.Id,
                    FilterId = filter.FilterId,
                    FilterQueryId = filter.FilterQueryId,
                };
                await _dashboardComponentFilterRepository.Insert(newDashboardComponentFilter);
            }


            // Filters set on the control as a whole are also linked to this dashboard component,
            // in addition to the component's own filters.
            var controlFilters = await control.GetControlFilters(_filterRepository);
            foreach (var filter in controlFilters ?? new List<ControlFilter>())
            {
                var newDashboardComponentFilter = new DashboardComponentFilter()
                {
                    Id = Guid.NewGuid(),
                    DashboardComponentId = newDashboardComponent.Id,
                    FilterId = filter.FilterId,
                    FilterQueryId = filter.FilterQueryId,
                };
                await _dashboardComponentFilterRepository.Insert(newDashboardComponentFilter);
            }

            // The dashboard is stamped in UTC only after every insert above has finished, so a
            // failed insert leaves it unstamped.
            dashboard.UpdatedBy = request.UserId;
            dashboard.UpdatedAt = DateTime.UtcNow;
            await _dashboardRepository.Update(dashboard);

            return new BooleanDto()
            {
                IsSuccess = true,
            };
        }

        /// <summary>
        /// Adds the filters of the component's dynamic stream that are not yet linked. Each one
        /// gets a ComponentFilter row on the linked component and a DashboardComponentFilter row on
        /// the new dashboard link.
        /// </summary>
        private async Task AddDynamicStreamFilters(AddDashboardComponentCommand request, Guid? dynamicStreamId, DashboardComponent newDashboardComponent)
        {
            // Both null and Guid.Empty mean the component has no dynamic stream.
            if (dynamicStreamId is null || dynamicStreamId == Guid.Empty)
            {
                return;
            }

            var streamFilters = await _filterRepository.GetFiltersByStreamId(dynamicStreamId.Value);
            if (streamFilters.Count == 0)
            {
                return;
            }
            // Gathers filters already linked through any dashboard component of the requested
            // component id, across all dashboards.
            var dashboardComponentFilters = await _dashboardComponentFilterRepository.FindBy(x => x.DashboardComponent.ComponentId == request.ComponetId);
            // A stream filter is skipped if its Id matches any gathered FilterId. For example,
            // with stream filters A, B, C and A already linked, only B and C are added.
            var filterToAdd = streamFilters.Where(x => !dashboardComponentFilters.Exists(y => y.FilterId == x.Id));


            foreach (var filter in filterToAdd ?? [])
            {
                var newComponentFilter = new ComponentFilter
                {
                    Id = Guid.NewGuid(),
                    ComponentId = newDashboardComponent.ComponentId,
                    FilterId = filter.Id
                };

                await _componentFiltersRepository.Insert(newComponentFilter);

                var newDashboardComponentFilter = new DashboardComponentFilter()
                {
                    Id = Guid.NewGuid(),
                    DashboardComponentId = newDashboardComponent.Id,
                    FilterId = filter.Id
                };
                await _dashboardComponentFilterRepository.Insert(newDashboardComponentFilter);
            }
        }
    }
}
