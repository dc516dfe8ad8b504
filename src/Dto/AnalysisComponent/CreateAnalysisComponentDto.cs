/*
 * Asks for a new component on a stream, with NameEn, NameAr and a ChartTypeEnumDto.
 */
using Dashboard.Dto.Enums;

namespace Dashboard.Dto.AnalysisComponent;

public class CreateAnalysisComponentDto
{
    public Guid DynamicStreamId { get; set; }
    public string NameAr { get; set; }
    public string NameEn { get; set; }
    public ChartTypeEnumDto ChartType { get; set; }
}
