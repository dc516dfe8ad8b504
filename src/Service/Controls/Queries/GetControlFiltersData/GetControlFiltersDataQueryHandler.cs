/*
 * Builds the list of filter descriptions, each with its loaded values, for a dashboard or a
 * control whose id is request.ControlID. The dashboard table is tried first, and only when no
 * dashboard matches does the handler fall back to the control repository. A filter with a
 * FilterQuery gets its values from that query through the data resolver strategy. Any other filter
 * gets them from itself through the dynamic stream repository and query runner. Dashboard filters
 * are loaded one after another, while control filters are all started together and awaited as a
 * group. Both paths then shape each filter into a GetFilterDto the same way.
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
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dashboard.Backend.Service.Controls.Queries.GetControlFiltersData
{
    public class GetControlFiltersDataQueryHandler : IRequestHandler<GetControlFiltersDataQuery, List<GetFilterDto>>
    {
        private readonly IControlRepository _controlRepository;
        private readonly IRepository<DashboardComponentFilter> _dashboardComponentFilterRepository;
        private readonly IRepository<DashBoardEntity> _dashboardRepository;
        private readonly IDataResolverStrategy _dataResolverStrategy;
        private readonly IDynamicStreamRepository _dynamicStreamRepository;
        private readonly IFilterRepository _filterRepository;
        private readonly IQueryRunnerStrategy _queryRunnerStrategy;

        public GetControlFiltersDataQueryHandler(IRepository<DashBoardEntity> dashboardRepository, IRepository<DashboardComponentFilter> dashboardComponentFilterRepository, IControlRepository controlRepository, IFilterRepository filterRepository, IDataResolverStrategy dataResolverStrategy, IDynamicStreamRepository dynamicStreamRepository, IQueryRunnerStrategy queryRunnerStrategy)
        {
            _dashboardRepository = dashboardRepository;
            _dashboardComponentFilterRepository = dashboardComponentFilterRepository;
            _controlRepository = controlRepository;
            _filterRepository = filterRepository;
            _dataResolverStrategy = dataResolverStrategy;
            _dynamicStreamRepository = dynamicStreamRepository;
            _queryRunnerStrategy = queryRunnerStrategy;
        }

        public async Task<List<GetFilterDto>> Handle(GetControlFiltersDataQuery request, CancellationToken cancellationToken)
        {
            List<GetFilterDto> result = new List<GetFilterDto>();
            // The id is first tried as a dashboard id, with its DashboardComponents loaded so
            // their ids can be matched below.
            var dashboards = await _dashboardRepository.FindBy(x => x.Id == request.ControlID, x => x.DashboardComponents);
            if (dashboards.Count > 0)
            {
                // Only the first dashboard found is used.
                var dashboardComponents = dashboards[0].DashboardComponents.Select(x => x.Id).ToList();
                // Keeps links that belong to this dashboard's components, are among the requested
                // filter ids, and whose filter is active. Filter and FilterQuery.DataSource are
                // named for loading with the query so the loop can read them, and FilterOrder is
                // passed as the ordering key.
                var dashboardComponentFilters = await _dashboardComponentFilterRepository.FindBy(x => request.FilterIDs.Contains(x.FilterId) && dashboardComponents.Contains(x.DashboardComponentId) && x.Filter.IsActive, "Filter,FilterQuery.DataSource", null!, x => x.FilterOrder);
                object values = null;
                foreach (DashboardComponentFilter filter in dashboardComponentFilters)
                {
                    // A link with its own query takes its values from that query, with no filter
                    // values applied; otherwise the filter itself supplies them.
                    if (filter.FilterQuery != null)
                    {
                        values = await ((IDataComponent)filter.FilterQuery).GetData(new DataComponentRequestDto
                        {
                            FilterValues = null
                        }, _dataResolverStrategy);
                    }
                    else
                    {
                        values = await ((IFilterData)filter.Filter).GetData(_dynamicStreamRepository, _queryRunnerStrategy);

                    }

                    // DefaultValue "10,20" becomes ["10","20"] and null becomes an empty list. A
                    // Title of "Sales in [unitvalue]" with UnitValue "SAR" reads "Sales in SAR".
                    // Configuration JSON is parsed into an untyped object, and empty or null text
                    // gives null.
                    GetFilterDto filterDto = new GetFilterDto
                    {
                        ID = filter.FilterId,
                        DefalutValues = filter.DefaultValue?.Split(',').ToList() ?? new List<string>(),
                        Title = filter.Filter.Title.Replace("[unitvalue]", request.UnitValue),
                        TitleAr = filter.Filter.TitleAr,
                        IsMandatory = filter.IsMandatory,
                        Configuration = string.IsNullOrEmpty(filter.Filter.Configuration) ? null : JsonConvert.DeserializeObject(filter.Filter.Configuration),
                        Values = values
                    };
                    result.Add(filterDto);
                }
            }
            else
            {
                // No dashboard matched, so the same id is looked up as a control.
                var controlResult = await _controlRepository.GetById(request.ControlID, false);
                // Null means neither a dashboard nor a control was found. A found one with none of
                // the filters asked for gives an empty list.
                if (controlResult is null) return null;
                var controlfilters = await controlResult.GetFiltersById(request.FilterIDs , _filterRepository);

                // Each started task is mapped back to the filter it belongs to, so results can be
                // paired with their filters once all finish; the list feeds Task.WhenAll.
                Dictionary<Task<object>, ControlFilter> dataTask = new Dictionary<Task<object>, ControlFilter>();
                List<Task<object>> tasks = new List<Task<object>>();
 

                // Tasks are started here without being awaited, so the data loads of all filters
                // run at the same time.
                foreach (var filter in controlfilters)
                {
                    if (filter.FilterQuery != null)
                    {
                        var dataTas = ((IDataComponent)filter.FilterQuery).GetData(new DataComponentRequestDto
                        {
                            FilterValues = null
                        }, _dataResolverStrategy);
                        dataTask.Add(dataTas, filter);
                        tasks.Add(dataTas);
                    }
                    else
                    {
                        var dataTas = ((IFilterData)filter.Filter).GetData(_dynamicStreamRepository, _queryRunnerStrategy);
                        dataTask.Add(dataTas, filter);
                        tasks.Add(dataTas);
                        
                    }
                    
                }

                // If any load fails, this await throws and the whole request fails; no partial
                // list is returned.
                await Task.WhenAll(tasks);

                foreach (var datatask in dataTask)
                {
                    // The task has already finished after WhenAll, so this await only unwraps its
                    // result.
                    object values = await datatask.Key;

                    ControlFilter filter = datatask.Value;
                    GetFilterDto filterDto = new GetFilterDto
                    {
                        ID = filter.FilterId,
                        DefalutValues =  filter.DefaultValue?.Split(',').ToList() ?? new List<string>(),
                        Title = filter.Filter.Title.Replace("[unitvalue]", request.UnitValue),
                        TitleAr = filter.Filter.TitleAr,
                        IsMandatory = filter.IsMandatory,
                        Configuration = string.IsNullOrEmpty(filter.Filter.Configuration) ? null : JsonConvert.DeserializeObject(filter.Filter.Configuration),
                        Values = values
                    };
                    result.Add(filterDto);

                }

                
            }
            // In the dashboard path, a dashboard with no matching active filters gives an empty
            // list, not null.
            return result;
        } 
    }
}
