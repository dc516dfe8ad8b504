namespace Dashboard.Dto.Dashboard;

/// <summary>
/// Id is the component's id; an Order of -1 takes the component off the dashboard.
/// </summary>
public class DashboardComponentConfigurationDto
{
    public Guid Id { get; set; }
    public int Order { get; set; }
    public int MarginBefore { get; set; }
    public int MarginAfter { get; set; }
    public int Width { get; set; }
}
