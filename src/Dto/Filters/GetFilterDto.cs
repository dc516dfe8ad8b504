/*
 * Returns a filter with its id, default values, titles, nullable IsMandatory flag, and untyped
 * configuration and values.
 */
namespace Dashboard.Dto.Filters;

public class GetFilterDto
{
    public Guid ID { get; set; }
    public List<string> DefalutValues { get; set; }
    public string Title { get; set; }
    public string TitleAr { get; set; }
    public bool? IsMandatory { get; set; }
    public object Configuration { get; set; }
    public object Values { get; set; }
}
