/*
 * Holds a filter written as raw text in one Sql string.
 */
namespace Dashboard.Dto.Filters.AdvancedFilters;

public class AdvancedFilterDto
{
    public string Sql { get; set; }
}
