/*
 * Puts one component under a control on an existing dashboard, with switch configuration text.
 */
namespace Dashboard.Dto.Dashboard;

public class AddDashboardComponentDto
{
    public Guid DashboardId { get; set; }
    public Guid ComponentId { get; set; }
    public Guid ControlId { get; set; }
    public string SwitchConfiguration { get; set; }
}
