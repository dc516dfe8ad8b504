/*
 * Describes one column of a data table for dashboards: display names in English and Arabic, the
 * column name and type, an optional description column with its own type, and parent and child
 * drill-down links held in DrilldownColumnField rows.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models;

public class ColumnField : Entity
{
    public string DisplayNameEn { get; set; }
    public string DisplayNameAr { get; set; }
    public string ColumnName { get; set; } //primary
    public string? Identifier { get; set; }
    public FilterColumnTypeEnum ColumnType { get; set; } //primary

    public string? DescriptionColumnName { get; set; } //alias
    public FilterColumnTypeEnum? DescriptionColumnType { get; set; } //alias

    //Foreign keys
    public Guid? MeasureId { get; set; }
    public Guid? DateDimensionId { get; set; }
    public Guid? DimensionId { get; set; }

    //Navigation Properties
    public List<DrilldownColumnField> ChildDrilldownColumns { get; set; }
    public List<DrilldownColumnField> ParentDrilldownColumns { get; set; }
}
