/*
 * Names a new dashboard in both NameEn and NameAr forms and places one component under a control,
 * with switch configuration text.
 */
namespace Dashboard.Dto.Dashboard;

public class CreateDashboardWithComponentDto
{
    public string DashboardNameEn { get; set; }
    public string DashboardNameAr { get; set; }
    public Guid ComponentId { get; set; }
    public Guid ControlId { get; set; }
    public string SwitchConfiguration { get; set; }
}
