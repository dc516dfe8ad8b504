/*
 * Serves chart data for a dashboard component from a single POST endpoint, packing the request
 * body and query-string values into one DataComponentRequestDto and sending it through MediatR.
 */
using Dashboard.Backend.Service.Components.Queries;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Filters;
using Microsoft.AspNetCore.Authorization;

namespace Dashboard.Backend.Api.Controllers;

[ApiController]
[Route("dashboardApi/[controller]")]
[AllowAnonymous]
public class ComponentController(IMediator mediator) : ControllerBase
{
    private readonly IMediator _mediator = mediator;

    /// <summary>
    /// Only filterValues comes from the body; the other parameters bind from the query string, and
    /// when they are omitted they fall back to an empty string, 0 and Guid.Empty.
    /// </summary>
    [HttpPost("GetChartData")]
    public async Task<ActionResult<ComponentDataDto>> GetFullQuery
        ( [FromBody] List<FilterValueDto> filterValues, 
        [FromQuery] Guid componentId,
        string UnitValue = "",
        int OracleControlID = 0,
        Guid controlId = new Guid()
        )
    {
        return await _mediator.Send(new GetChartDataQuery
        (
            new DataComponentRequestDto()
            {
                FilterValues = filterValues,
                ComponentId = componentId,
                UnitValue = UnitValue,
                OracleControlId = OracleControlID,
                controlId = controlId

            }));
    }
}
