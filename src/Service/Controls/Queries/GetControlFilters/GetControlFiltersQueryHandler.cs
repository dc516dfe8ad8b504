/*
 * Answers a query for a control id's filters. It first treats the id as a dashboard id and gathers
 * the filters attached to that dashboard's components. If no dashboard matches, it loads a control
 * and asks it for its own filters. Both paths map each filter to the same DTO, flag mandatory
 * ones, classify date filters as single, range or other, and sort by filter order. Null is
 * returned only when the id matches neither a dashboard nor a control.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Dto.Enums;
using Dashboard.Dto.Filters;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dashboard.Backend.Service.Controls.Queries.GetControlFilters;

public class GetControlFiltersQueryHandler : IRequestHandler<GetControlFiltersQuery, List<GetComponentFilterDto>>
{
    private readonly IControlRepository _controlRepository;
    private readonly IRepository<DashboardComponentFilter> _dashboardComponentFilterRepository;
    private readonly IRepository<DashBoardEntity> _dashboardRepository;
    private readonly IFilterRepository _filterRepository;
    /// <summary>
    /// Order matters: GetDateFilterType treats the first four names as single-date filters and the
    /// last four as range bounds, matching the trimmed title and ignoring case.
    /// </summary>
    private readonly IReadOnlyList<string> dateFilterNames = new List<string>
    {
        "from date", "start date", "alarm start date", "Date From", "Date To", "to date", "end date",
        "alarm end date"
    };

    public GetControlFiltersQueryHandler(IRepository<DashBoardEntity> dashboardRepository,
        IRepository<DashboardComponentFilter> dashboardComponentFilterRepository,
        IControlRepository controlRepository,
        IFilterRepository filterRepository)
    {
        _dashboardRepository = dashboardRepository;
        _dashboardComponentFilterRepository = dashboardComponentFilterRepository;
        _controlRepository = controlRepository;
        _filterRepository = filterRepository;
    }

    public async Task<List<GetComponentFilterDto>> Handle(GetControlFiltersQuery request,
        CancellationToken cancellationToken)
    {
        // The control id is looked up as a dashboard id, with its components loaded so their ids
        // can be collected below.
        var Dashboards = await _dashboardRepository.FindBy(x => x.Id == request.ControlId, x => x.DashboardComponents);
        List<GetComponentFilterDto> ControlFilter = [];
        if (Dashboards.Count > 0)
        {
            var dashboardComponents = Dashboards[0].DashboardComponents.Select(x => x.Id).ToList();
            // Filters from every component of the first matching dashboard are fetched in one
            // query, so a filter shared by several components comes back once per component.
            var dashboardComponentFilters = await _dashboardComponentFilterRepository.FindBy(x => dashboardComponents.Contains(x.DashboardComponentId), x => x.Filter);
            // DistinctBy runs before sorting, so for a shared filter the first row returned
            // supplies its order and mandatory flag, and later duplicates are dropped.
            ControlFilter = dashboardComponentFilters.Select(x => new GetComponentFilterDto
            {
                Id = x.Filter.Id,
                Order = x.FilterOrder,
                Type = x.Filter.FilterType,
                Title = x.Filter.Title,
                TitleAr = x.Filter.TitleAr,
                IsManditory = x.IsMandatory.GetValueOrDefault(),
                DateType = GetDateFilterType(x.Filter)
            }).DistinctBy(f => f.Id).OrderBy(x => x.Order).ToList();
        }
        else
        {
            var Control = await _controlRepository.GetById(request.ControlId);
            if (Control is not null)
            {
                // Unlike the dashboard path, these results are not de-duplicated by filter id.
                var controlFilters = await Control.GetControlFilters(_filterRepository);
                ControlFilter = controlFilters
                    .Select(x => new GetComponentFilterDto
                    {
                        Id = x.Filter.Id,
                        Order = x.FilterOrder,
                        Type = x.Filter.FilterType,
                        Title = x.Filter.Title,
                        TitleAr = x.Filter.TitleAr,
                        IsManditory = x.IsMandatory.GetValueOrDefault(),
                        DateType = GetDateFilterType(x.Filter)
                    })
                    .OrderBy(x => x.Order).ToList();
            }
            else
            {
                return null;
            }
        }

        return ControlFilter;
    }

    private DateFilterTypeEnumDto GetDateFilterType(Filter filter)
    {
        switch (filter.FilterType)
        {
            case Domain.Models.Enums.FilterTypeEnum.Date:
                {
                    // For example, " Date To " trims to the fifth name and gives Range, "start
                    // date" gives Single, and an unlisted title such as "Due date" gives Other.
                    if (dateFilterNames.Any(y => filter.Title.Trim().Equals(y, StringComparison.OrdinalIgnoreCase)))
                    {
                        return dateFilterNames.Take(4).Any(y => filter.Title.Trim().Equals(y, StringComparison.OrdinalIgnoreCase)) ? DateFilterTypeEnumDto.Single : DateFilterTypeEnumDto.Range;
                    }
                    return DateFilterTypeEnumDto.Other;
                }
            case Domain.Models.Enums.FilterTypeEnum.NewDate:
                {
                    // The cast throws unless the filter is a DateFilter instance, and its date
                    // type maps to the DTO enum by underlying number.
                    return (DateFilterTypeEnumDto)((DateFilter)filter).DateType;
                }
            default:
                return DateFilterTypeEnumDto.Other;
        }
    }
}
