/*
 * Link row that joins a parent ColumnField to a child ColumnField for drill-down.
 */
namespace Dashboard.Backend.Domain.Models;

public class DrilldownColumnField : Entity
{
    public Guid ParentId { get; set; }
    public ColumnField? Parent { get; set; }

    public Guid ChildId { get; set; }
    public ColumnField? Child { get; set; }
}
