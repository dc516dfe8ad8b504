/*
 * Joins a control to one of its filters. It also records an optional filter query, the filter's
 * order within the control, an optional default value, a ClearDefaultValueQuery string and a
 * nullable mandatory flag.
 */
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Models.Controls;

public class ControlFilter : Entity
{
    public Control Control { get; set; }
    public Filter Filter { get; set; }
    public Guid ControlId { get; set; }
    public Guid FilterId { get; set; }
    public FilterQuery FilterQuery { get; set; }
    public Guid? FilterQueryId { get; set; }
    /// <summary>
    /// FilterOrder sets the filter's position among this control's filters.
    /// </summary>
    public int FilterOrder { get; set; }
    public string? ClearDefaultValueQuery { get; set; }
    public string? DefaultValue { get; set; }
    public bool? IsMandatory { get; set; }

}
