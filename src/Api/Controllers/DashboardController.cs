/*
 * Lists the current user's dashboards and creates, extends and updates dashboards, always passing
 * the caller's GUID from HttpContext to the MediatR handlers. Creating with a component is a
 * two-step chain: the create command's BooleanDto carries the new dashboard id in Message, and
 * that id is parsed and used to add the component. The other actions each make one mediator call.
 */
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Service.Dashboard.Commands.AddDashboardComponent;
using Dashboard.Backend.Service.Dashboard.Commands.CreateDashboard;
using Dashboard.Backend.Service.Dashboard.Commands.UpdateDashboard;
using Dashboard.Backend.Service.Dashboard.Queries.GetUserDashboards;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Dashboard;
using Dashboard.Dto.DataRequest;


namespace Dashboard.Backend.Api.Controllers;

[ApiController]
[Route("dashboardApi/[controller]")]
public class DashboardController(IMediator mediator) : ControllerBase
{
    private readonly IMediator _mediator = mediator;

    [HttpGet("GetUserDashboards")]
    public async Task<List<DdlDto>> GetUserDashboards()
    {
        return await _mediator.Send(new GetUserDashboardsQuery(this.HttpContext.GetUserGuid()));
    }

    /// <summary>
    /// The two sends run in sequence and outside any shared transaction here, so if the second call
    /// throws, the dashboard created by the first call is not rolled back in this method.
    /// </summary>
    [HttpPost("CreateDashBoardWithComponent")]
    public async Task<ActionResult<BooleanDto>> CreateDashboardWithComponent
        ([FromBody] CreateDashboardWithComponentDto model)
    {
        // Create New DashboardId
        var newDashboard = await _mediator.Send(new CreateDashboardCommand
(
            model.DashboardNameEn,
            model.DashboardNameAr,
            model.ComponentId,
            HttpContext.GetUserGuid(),
            model.ControlId
        ));
        // Only a null result stops the chain; any non-null result has its Message parsed with
        // Guid.Parse, which throws FormatException when Message is not a GUID.
        if (newDashboard is null) return newDashboard;

        // Add Component To The new Dashboard
        return await _mediator.Send(new AddDashboardComponentCommand
        (
            Guid.Parse(newDashboard.Message),
            model.ComponentId, 
            model.SwitchConfiguration, 
            HttpContext.GetUserGuid(),
            model.ControlId
        ));
    }

    // Add To an old dashboard
    [HttpPost("AddDashboardComponent")]
    public async Task<ActionResult<BooleanDto>> AddDashboardComponent
        ([FromBody] AddDashboardComponentDto model)
    {
        return await _mediator.Send(new AddDashboardComponentCommand
        (
            model.DashboardId,
            model.ComponentId, 
            model.SwitchConfiguration, 
            HttpContext.GetUserGuid(),
            model.ControlId
        ));
    }

    /// <summary>
    /// Model.ComponentConfiguration is passed to the update command together with both names and
    /// the caller's id.
    /// </summary>
    [HttpPost("UpdateDashboard")]
    public async Task<ActionResult<BooleanDto>> UpdateDashboard
        ([FromBody] UpdateDashboardDto Model)
    {
        return await _mediator.Send(new UpdateDashboardCommand
        (
            Model.Id,
            Model.NameEn,
            Model.NameAr,
            Model.ComponentConfiguration,
            HttpContext.GetUserGuid()
        ));
    }
}
