/*
 * One select item of a widget: an aggregate over a column, an optional SQL condition and a sort
 * Order, or, when IsMeasure is set, the same aggregate applied to every stream measure.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Newtonsoft.Json;

namespace Dashboard.Backend.Domain.Models.Widgets;

public class WidgetFigure : Entity
{
    public string? Title { get; set; }
    public ColumnField? Column { get; set; }
    public Guid? ColumnId { get; set; }
    public AggregateEnum Calculation { get; set; }
    public string? Condition { get; set; }
    public bool IsMeasure { get; set; } = false;
    public int Order { get; set; }
    public Guid WidgetComponentId { get; set; }
}
