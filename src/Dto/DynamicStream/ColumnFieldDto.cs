/*
 * Describes a stream column: both display names, the column name and its filter type, and an
 * optional description column whose type is nullable. DrilldownColumns has the same shape, so
 * columns can nest into a tree.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Enums;

namespace Dashboard.Dto.DynamicStream;

public class ColumnFieldDto
{
    public Guid Id { get; set; }
    public string DisplayNameAr { get; set; }
    public string DisplayNameEn { get; set; }
    public string ColumnName { get; set; }
    public FilterColumnTypeEnum ColumnType { get; set; }
    public string DescriptionColumnName { get; set; }
    public ColumnTypeEnumDto? DescriptionColumnType { get; set; }
    public List<ColumnFieldDto> DrilldownColumns { get; set; }
}
