/*
 * Indexed drill-down entry tied to a filter, with an optional numeric Name, Type and control id.
 */
namespace Dashboard.Backend.Domain.Models.Filters;

public class DrillDownFilter : Entity
{
    public int Index { get; set; }
    public int? Name { get; set; }
    public int? Type { get; set; }

    public Guid? ControlId { get; set; }

    public Guid FilterId { get; set; }
}
