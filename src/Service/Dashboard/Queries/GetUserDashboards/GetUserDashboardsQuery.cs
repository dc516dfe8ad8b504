/*
 * Lists the dashboards a user created as id plus English and Arabic name entries. A MediatR query
 * handler filters the repository on CreatedBy and maps each match to a DdlDto.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Dto.DataRequest;
using MediatR;

namespace Dashboard.Backend.Service.Dashboard.Queries.GetUserDashboards;

public record GetUserDashboardsQuery(Guid userId) : IRequest<List<DdlDto>>;

public class GetUserDashboardsQueryHandler : IRequestHandler<GetUserDashboardsQuery, List<DdlDto>>
{
    private readonly IRepository<DashBoardEntity> _dashboardRepository;

    public GetUserDashboardsQueryHandler(IRepository<DashBoardEntity> dashboardRepository)
    {
        _dashboardRepository = dashboardRepository;
    }

    public async Task<List<DdlDto>> Handle(GetUserDashboardsQuery request, CancellationToken cancellationToken)
    {
        var dashBoards = await _dashboardRepository.FindBy(x => x.CreatedBy == request.userId);

        // If FindBy returns null, the handler returns an empty list instead, so callers always get
        // a list.
        return dashBoards?.Select(x => new DdlDto()
        {
            Id = x.Id, NameEn = x.Name, NameAr = x.NameAr
        })?.ToList() ?? new List<DdlDto>();
    }
}
