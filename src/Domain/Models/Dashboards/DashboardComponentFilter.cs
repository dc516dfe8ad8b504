/*
 * Joins a dashboard component to a filter, with the same extra fields ControlFilter keeps for
 * controls: optional filter query, display order, default value, ClearDefaultValueQuery string and
 * nullable mandatory flag. Each link is held as a navigation property plus a Guid key.
 */
using Dashboard.Backend.Domain.Models.Filters;
using System;

namespace Dashboard.Backend.Domain.Models.Dashboards;

public class DashboardComponentFilter : Entity
{
    public DashboardComponent DashboardComponent { get; set; }

    public Filter Filter { get; set; }

    public Guid DashboardComponentId { get; set; }

    public Guid FilterId { get; set; }
    
    public FilterQuery FilterQuery { get; set; }

    public Guid? FilterQueryId { get; set; }

    public int FilterOrder { get; set; }
    public string? ClearDefaultValueQuery { get; set; }
    public string? DefaultValue { get; set; }
    public bool? IsMandatory { get; set; }

}
