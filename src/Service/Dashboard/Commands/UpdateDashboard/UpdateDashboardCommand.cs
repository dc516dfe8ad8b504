/*
 * Updates a dashboard's names, audit fields and per-component layout from a MediatR command, then
 * saves through the repository. The handler loads the dashboard with its components and each
 * component's Component. It matches every loaded component to a request entry by ComponentId. An
 * entry with Order -1 removes that component; any other entry rewrites the Width as a CSS class
 * string and copies the Order. Components with no matching entry are left unchanged.
 */
using System.Text;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Dashboard;
using MediatR;

namespace Dashboard.Backend.Service.Dashboard.Commands.UpdateDashboard;

public record UpdateDashboardCommand(Guid Id, string NameEn, string NameAr,
    List<DashboardComponentConfigurationDto>? ComponentConfiguration, Guid UserId)
    : IRequest<BooleanDto>;

public class UpdateDashboardCommandHandler : IRequestHandler<UpdateDashboardCommand, BooleanDto>
{
    private readonly IRepository<DashBoardEntity> _dashboardRepository;

    public UpdateDashboardCommandHandler(IRepository<DashBoardEntity> dashboardRepository)
    {
        _dashboardRepository = dashboardRepository;
    }

    public async Task<BooleanDto> Handle(UpdateDashboardCommand request, CancellationToken cancellationToken)
    {
        // The second argument names DashboardComponents and DashboardComponents.Component, so
        // Component is loaded before the loop below reads it.
        var dashboardDb = await _dashboardRepository.FindByKey(request.Id,
            $"{nameof(DashBoardEntity.DashboardComponents)},{nameof(DashBoardEntity.DashboardComponents)}.{nameof(DashboardComponent.Component)}");
        if (dashboardDb == null)
        {
            throw new Exception("Dashboard doesn't exist");
        }

        dashboardDb.Name = request.NameEn;
        dashboardDb.NameAr = request.NameAr;
        dashboardDb.UpdatedBy = request.UserId;
        dashboardDb.UpdatedAt = DateTime.Now;
        // Loops over a ToList snapshot because RemoveAll changes the live list, and changing a
        // List during foreach throws InvalidOperationException.
        foreach (var item in dashboardDb.DashboardComponents.ToList())
        {
            var itemFromRequest = request.ComponentConfiguration?.FirstOrDefault(x => x.Id == item.ComponentId);
            // When ComponentConfiguration is null or has no entry for this component,
            // itemFromRequest is null and both branches are skipped.
            if (itemFromRequest?.Order == -1)
            {
                // Matches on the link row's own Id, so only this link is removed, even if another
                // link points at the same component.
                dashboardDb.DashboardComponents.RemoveAll(x => x.Id == item.Id);
            }
            else if (itemFromRequest != null)
            {
                var itemToUpdate = dashboardDb.DashboardComponents.First(x => itemFromRequest.Id == x.ComponentId);
                itemToUpdate.Component.Width = GetComponentCssClasses(itemFromRequest.MarginBefore,
                    itemFromRequest.MarginAfter, itemFromRequest.Width);
                itemToUpdate.Component.Order = itemFromRequest.Order;
            }
        }

        await _dashboardRepository.SaveChangesAsync();
        return new BooleanDto() { IsSuccess = true };
    }

    /// <summary>
    /// Zero or negative margins add no class, and the width classes are always added; for example,
    /// marginBefore 2, marginAfter 0 and width 6 give "margin-before-2 col-lg-6 col-md-12".
    /// </summary>
    private static string GetComponentCssClasses(int marginBefore, int marginAfter, int width)
    {
        StringBuilder cssClasses = new StringBuilder();
        if (marginBefore > 0)
        {
            cssClasses.AppendFormat("margin-before-{0} ", marginBefore);
        }

        if (marginAfter > 0)
        {
            cssClasses.AppendFormat("margin-after-{0} ", marginAfter);
        }

        cssClasses.AppendFormat("col-lg-{0} col-md-12", width);
        return cssClasses.ToString();
    }
}
