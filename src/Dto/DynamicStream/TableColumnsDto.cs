/*
 * Holds one column's upload settings: name, data type, date-time format text, and whether to
 * include it.
 */
using Dashboard.Dto.Enums;

namespace Dashboard.Dto.DynamicStream;

public class TableColumnsDto
{
    public string ColumnName { get; set; }
    public ColumnTypeEnumDto ColumnType { get; set; }
    public string DateTimeFormat { get; set; }
    public bool IncludeColumn { get; set; }
}
