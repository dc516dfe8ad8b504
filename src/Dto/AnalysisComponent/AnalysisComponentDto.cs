/*
 * Carries an analysis component's id, NameEn, NameAr and its domain ChartTypeEnum value.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Dto.AnalysisComponent;

public class AnalysisComponentDto
{
    public Guid Id { get; set; }
    public string NameEn { get; set; }
    public string NameAr { get; set; }
    public ChartTypeEnum ChartType { get; set; }
}
