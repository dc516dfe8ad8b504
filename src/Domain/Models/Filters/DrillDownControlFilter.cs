/*
 * Drill-down state for one control on one component: a value plus its DrillDownFilter entries.
 */
namespace Dashboard.Backend.Domain.Models.Filters;

public class DrillDownControlFilter : Entity
{
    public string? Value { get; set; }
    public Guid Controlid { get; set; }

    public List<DrillDownFilter> DrillDownFilters { get; set; }
    
    public Guid ComponentId { get; set; }
    
}
