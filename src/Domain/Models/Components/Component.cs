/*
 * Abstract base shared by the concrete components. It holds the owning control and data source,
 * each as a navigation property plus a Guid key. It also holds display metadata with defaults, the
 * display order, active and soft-delete flags, and the filters attached to the component directly
 * or through drill-down.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Enums;


namespace Dashboard.Backend.Domain.Models.Components;

using System.ComponentModel.DataAnnotations.Schema;

public abstract class Component : Entity, ISoftDelete, IActive
{
    public Control Control { get; set; }
    public Guid ControlId { get; set; }
    public DataSource? DataSource { get; set; }
    public Guid DataSourceId { get; set; }

    public string Code { get; set; } = "";
    /// <summary>
    /// The default width is a pair of CSS class names, one for large screens and one for medium
    /// screens.
    /// </summary>
    public string Width { get; set; } = "col-lg-6 col-md-12";
    public string Name { get; set; } = "Test";
    public string NameAr { get; set; } = "Test";
    public string? Title { get; set; }
    public string? SubTitle { get; set; }
    public int Order { get; set; }
    public ComponentTypeEnum ComponentType { get; set; }
    public bool IsActive { get; set; }
    /// <summary>
    /// NotMapped keeps this list out of the Entity Framework database mapping, so it exists only in
    /// memory and starts empty.
    /// </summary>
    [NotMapped] public List<string> SwitchComponents { get; set; } = new List<string>();
    public List<Filters.Filter> DirectFilters { get; set; }
    public List<ComponentFilter> DirectComponentFilters { get; set; }
    /// <summary>
    /// Initialized to an empty list, so code can add to it even when the list was not loaded from
    /// storage.
    /// </summary>
    public List<Filters.DrillDownControlFilter> DrillDownControlFilters { get; set; } = new List<Filters.DrillDownControlFilter>();
    public List<string>? Colors { get; set; }
    /// <summary>
    /// IsDeleted and DeletedDate implement ISoftDelete, so a deleted component keeps its row and
    /// has these fields set.
    /// </summary>
    public bool IsDeleted { get; set; }
    public DateTime? DeletedDate { get; set; }
}
