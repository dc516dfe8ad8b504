/*
 * One option of a select list, with a string Id and a Value.
 */
namespace Dashboard.Dto.Filters;

public class SelectListDto
{
    public string Id { get; set; }
    public string Value { get; set; }
}
