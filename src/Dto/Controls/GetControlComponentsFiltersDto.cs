/*
 * Pairs a control and its components with the filters set on them.
 */
using Dashboard.Dto.Filters;

namespace Dashboard.Dto.Controls;

public class GetControlComponentsFiltersDto
{
    public ControlWithComponentsDto ControlComponents { get; set; }
    public List<GetComponentFilterDto> ComponentFilters { get; set; }
}
