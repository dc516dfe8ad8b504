/*
 * Carrier that pairs a FilterQuery with a Filter; the constructor only stores both references.
 */
namespace Dashboard.Backend.Domain.Models.Filters;

public class FilterDetailsDataDto
{
    public FilterDetailsDataDto(FilterQuery filterQuery, Filter filter)
    {
        FilterQuery = filterQuery;
        Filter = filter;
    }

    public FilterQuery FilterQuery { get; set; }
    public Filter Filter { get; set; }
}
