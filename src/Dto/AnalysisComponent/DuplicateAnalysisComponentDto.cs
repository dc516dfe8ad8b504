/*
 * Pairs a ComponentId with NameEn and NameAr strings.
 */
namespace Dashboard.Dto.AnalysisComponent;

public class DuplicateAnalysisComponentDto
{
    public string NameEn { get; set; }
    public string NameAr { get; set; }
    public Guid ComponentId { get; set; }
}
