/*
 * Extends DynamicStreamDto with the stream's measure, date-dimension and dimension columns.
 */
namespace Dashboard.Dto.DynamicStream;

public class DynamicStreamDetailsDto : DynamicStreamDto
{
    public List<ColumnFieldDto> Measures { get; set; }
    public List<ColumnFieldDto> DateDimensions { get; set; }
    public List<ColumnFieldDto> Dimensions { get; set; }
}
