/*
 * Groups filters by kind into separate date, multi-select and text lists.
 */
namespace Dashboard.Dto.Filters;

public class GetNewFiltersDetailsDto
{
    public List<NewDateFilterDto> DateFilters { get; set; }
    public List<NewMultiSelectFilterDto> MultiSelectFilters { get; set; }
    public List<NewTextFilterDto> TextFilters { get; set; }
}
