/*
 * Proposes a stream role and a data type for one column name.
 */
using Dashboard.Dto.Enums;

namespace Dashboard.Dto.DynamicStream;

public class TableColumnSuggestionDto
{
    public string ColumnName { get; set; }
    public DynamicStreamColumnTypeEnumDto StreamColumnType { get; set; }
    public ColumnTypeEnumDto ColumnDataType { get; set; }
}
