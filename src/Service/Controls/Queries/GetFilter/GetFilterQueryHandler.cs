/*
 * Answers a GetFilterQuery with one filter's settings and selectable values, for either a
 * dashboard or a single control. The ControlID is first tried as a dashboard id. If a dashboard
 * matches, the filter is searched among the active filter links of that dashboard's components.
 * Otherwise the same id is loaded as a control and the filter is taken from it. Both branches load
 * values from the link's FilterQuery when present, or else from the Filter itself, then build a
 * GetFilterDto, and answer null when nothing is found.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Filters;
using MediatR;
using Newtonsoft.Json;

namespace Dashboard.Backend.Service.Controls.Queries.GetFilter
{
    public class GetFilterQueryHandler : IRequestHandler<GetFilterQuery, GetFilterDto>
    {
        private readonly IControlRepository _controlRepository;
        private readonly IRepository<DashboardComponentFilter> _dashboardComponentFilterRepository;
        private readonly IRepository<DashBoardEntity> _dashboardRepository;
        /// <summary>
        /// Passed to a FilterQuery's GetData to resolve its data source.
        /// </summary>
        private readonly IDataResolverStrategy _dataResolverStrategy;
        /// <summary>
        /// Used with the query runner only when a filter has no FilterQuery of its own.
        /// </summary>
        private readonly IDynamicStreamRepository _dynamicStreamRepository;
        private readonly IFilterRepository _filterRepository;
        private readonly IQueryRunnerStrategy _queryRunnerStrategy;
        public GetFilterQueryHandler(IRepository<ControlFilter> controlFilterRepository,
            IRepository<DashBoardEntity> dashboardRepository,
            IRepository<DashboardComponentFilter> dashboardComponentFilterRepository,
            IControlRepository controlRepository,
            IDataResolverStrategy dataResolverStrategy,
            IFilterRepository filterRepository,
            IDynamicStreamRepository dynamicStreamRepository,
            IQueryRunnerStrategy queryRunnerStrategy)
        {
            _dashboardRepository = dashboardRepository;
            _dashboardComponentFilterRepository = dashboardComponentFilterRepository;
            _controlRepository = controlRepository;
            _dataResolverStrategy = dataResolverStrategy;
            _filterRepository = filterRepository;
            _dynamicStreamRepository = dynamicStreamRepository;
            _queryRunnerStrategy = queryRunnerStrategy;
        }

        public async Task<GetFilterDto> Handle(GetFilterQuery request, CancellationToken cancellationToken)
        {

            // The dashboard is loaded with its DashboardComponents included, because their ids are
            // needed to scope the filter search below.
            var dashboard = await _dashboardRepository.FindBy(x => x.Id == request.ControlID, x => x.DashboardComponents);
            if (dashboard.Count > 0)
            {
                var dashboardComponents = dashboard[0].DashboardComponents.Select(x => x.Id).ToList();
                // Only links whose component belongs to this dashboard and whose Filter is active
                // match. Filter and FilterQuery.DataSource are included so the data load and DTO
                // mapping can read them, and results are keyed on FilterOrder.
                var dashCompList = await _dashboardComponentFilterRepository.FindBy(x => x.FilterId == request.FilterID && dashboardComponents.Contains(x.DashboardComponentId) && x.Filter.IsActive
                , "Filter,FilterQuery.DataSource", null, x => x.FilterOrder);
                // If the same filter is linked to several components of this dashboard, only the
                // first link returned supplies IsMandatory, DefaultValue and the query.
                var dashFilter = dashCompList.FirstOrDefault();
                // A filter that is inactive or not linked to this dashboard is not found, and
                // null is answered as for an unknown dashboard or control.
                if (dashFilter is null) return null;
                object? collectData = null;
                // A failed data load is only written to the console, so Values stays null while
                // the rest of the filter is still returned.
                try
                {
                    if (dashFilter.FilterQuery != null)
                        collectData = await ((IDataComponent)dashFilter.FilterQuery).GetData(new DataComponentRequestDto() { FilterValues = null }, _dataResolverStrategy);
                    else
                        collectData = await ((IFilterData)dashFilter.Filter).GetData(_dynamicStreamRepository, _queryRunnerStrategy);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                return new GetFilterDto()
                {
                    ID = dashFilter.FilterId,
                    IsMandatory = dashFilter.IsMandatory,
                    DefalutValues = dashFilter.DefaultValue?.Split(',').ToList() ?? new List<string>(),
                    Title = dashFilter.Filter.Title.Replace("[unitvalue]", request.UnitValue),
                    TitleAr = dashFilter.Filter.TitleAr,
                    Configuration = string.IsNullOrEmpty(dashFilter.Filter.Configuration) ? null : JsonConvert.DeserializeObject(dashFilter.Filter.Configuration),
                    Values = collectData
                };
            }
            else
            {
                // No dashboard has this id, so the same id is treated as a control id.
                var ctrl = await _controlRepository.GetById(request.ControlID, false);
                if (ctrl is null) return null;
                // The filter repository is handed to the control so it can resolve the filter by
                // FilterID.
                var controlFilter = await ctrl.GetFilterById(request.FilterID, _filterRepository);
                if (controlFilter is null) return null;
                object collectData = null;
                try
                {
                    if (controlFilter.FilterQuery != null)
                        collectData = await ((IDataComponent)controlFilter.FilterQuery).GetData(new DataComponentRequestDto() { FilterValues = null }, _dataResolverStrategy);
                    else
                        collectData = await ((IFilterData)controlFilter.Filter).GetData(_dynamicStreamRepository, _queryRunnerStrategy);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                // Fields are mapped exactly as in the dashboard branch above, so both branches
                // return the same shape.
                return new GetFilterDto()
                {
                    ID = controlFilter.FilterId,
                    IsMandatory = controlFilter.IsMandatory,
                    DefalutValues = controlFilter.DefaultValue?.Split(',').ToList() ?? new List<string>(),
                    Title = controlFilter.Filter.Title.Replace("[unitvalue]", request.UnitValue),
                    TitleAr = controlFilter.Filter.TitleAr,
                    Configuration = string.IsNullOrEmpty(controlFilter.Filter.Configuration) ? null : JsonConvert.DeserializeObject(controlFilter.Filter.Configuration),
                    Values = collectData
                };

            }
        }
    }
}
