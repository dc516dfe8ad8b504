/*
 * Serves filter definitions and filter data for dashboard controls under dashboardApi/Control.
 * Each action forwards its query-string values, plus a list of filter ids from the body for the
 * POST, to a MediatR query and wraps the handler's result in a 200 OK. Unlike ComponentController,
 * OracleControlID arrives here as a string.
 */
using Dashboard.Backend.Service.Controls.Queries.GetControlComponentsFilters;
using Dashboard.Backend.Service.Controls.Queries.GetControlFiltersData;
using Dashboard.Backend.Service.Controls.Queries.GetFilter;
using Dashboard.Dto.Controls;
using Dashboard.Dto.Filters;
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Api.Controllers
{
    [ApiController]
    [Route("dashboardApi/[controller]")]
    public class ControlController(IMediator mediator) : ControllerBase
    {
        private readonly IMediator _mediator = mediator;

        /// <summary>
        /// Omitting UnitValue sends an empty string to the query, while a missing ControlID or
        /// FilterID binds as Guid.Empty.
        /// </summary>
        [HttpGet("GetFilter")]
        public async Task<IActionResult> GetFilter
            (Guid ControlID, Guid FilterID, string OracleControlID, string UnitValue = "")
        {
            return Ok(await _mediator.Send(new GetFilterQuery
                (
                    ControlID,
                    FilterID,
                    OracleControlID,
                    UnitValue
                )));
        }

        [HttpGet("GetControlComponentsFilters")]
        public async Task<ActionResult<GetControlComponentsFiltersDto>>
            GetControlComponentsFilters(Guid Id)
        {
            return Ok(await _mediator.Send(new GetControlComponentsFiltersQuery(Id)));
        }

        /// <summary>
        /// POST is used so that FilterIDs can be sent as a JSON array in the body, while ControlID
        /// and UnitValue stay in the query string.
        /// </summary>
        [HttpPost("GetControlFiltersData")]
        public async Task<IActionResult> GetControlFiltersData
            (Guid ControlID, [FromBody] List<Guid> FilterIDs, string UnitValue = "")
        {
            return Ok(await _mediator.Send(new GetControlFiltersDataQuery
                (
                    ControlID,
                    FilterIDs,
                    UnitValue
                )));
        }
    }
}
