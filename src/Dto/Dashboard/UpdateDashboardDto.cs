/*
 * Gives a dashboard's Id, NameEn, NameAr and its per-component configuration list.
 */
namespace Dashboard.Dto.Dashboard;

public class UpdateDashboardDto
{
    public Guid Id { get; set; }
    public string NameEn { get; set; }
    public string NameAr { get; set; }
    public List<DashboardComponentConfigurationDto> ComponentConfiguration { get; set; }
}
