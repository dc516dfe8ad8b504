/*
 * Asks for one component's data with filter values, component and control ids, UnitValue and a
 * nullable OracleControlId.
 */
using Dashboard.Dto.Filters;

namespace Dashboard.Dto.DataRequest;

public class DataComponentRequestDto
{
    public List<FilterValueDto> FilterValues { get; set; }
    public Guid ComponentId { get; set; }
    public string UnitValue { get; set; }
    public int? OracleControlId { get; set; }
    public Guid controlId { get; set; }
}
