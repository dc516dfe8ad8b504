/*
 * Links one component to one filter. It can also name a filter query, whose key is nullable, and
 * each link is kept both as a navigation property and as a Guid key.
 */
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Models.Components;

public class ComponentFilter : Entity
{
    public Component Component { get; set; }
    public Filter Filter { get; set; }

    public Guid ComponentId { get; set; }
    public Guid FilterId { get; set; }
    public Guid? FilterQueryId { get; set; }
    public FilterQuery FilterQuery { get; set; }
}
