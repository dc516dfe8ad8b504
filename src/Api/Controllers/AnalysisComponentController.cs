/*
 * Exposes HTTP endpoints under dashboardApi/AnalysisComponent that create, duplicate, update,
 * delete and read analysis components for a dynamic stream. Each action only maps its route or
 * body input onto a MediatR command or query and awaits the handler's result, which is returned
 * unchanged as the response. The only shared state is the injected mediator, so the actions do not
 * depend on one another or on the order in which they are called.
 */
using Dashboard.Backend.Service.StreamAnalysisComponent.Commands.CreateAnalysisComponent;
using Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DeleteAnalysisComponent;
using Dashboard.Backend.Service.StreamAnalysisComponent.Commands.DuplicateAnalysisComponent;
using Dashboard.Backend.Service.StreamAnalysisComponent.Commands.UpdateAnalysisComponent;
using Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetAnalysisComponent;
using Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetAnalysisControlByComponentId;
using Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetStreamAnalysisComponents;
using Dashboard.Dto.AnalysisComponent;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Controls;

namespace Dashboard.Backend.Api.Controllers
{
    [ApiController]
    [Route("dashboardApi/[controller]")]
    public class AnalysisComponentController(IMediator mediator) : ControllerBase
    {
        private readonly IMediator _mediator = mediator;

        [HttpPost("CreateAnalysisComponent")]
        public async Task<AnalysisComponentDto> CreateAnalysisComponent
            ([FromBody] CreateAnalysisComponentDto model)
        {
            // Record arguments are positional, so they must follow the command constructor's
            // order, which here puts NameAr before NameEn.
            return await _mediator.Send(new CreateAnalysisComponentCommand
                (
                    model.DynamicStreamId,
                    model.NameAr,
                    model.NameEn,
                    model.ChartType
                ));
        }

        [HttpPost("DuplicateAnalysisComponent")]
        public async Task<AnalysisComponentDto> DuplicateAnalysisComponent
            ([FromBody] DuplicateAnalysisComponentDto model)
        {
            // Unlike the create call, this request takes NameEn first, then NameAr, then the
            // source ComponentId, so swapping them would silently exchange the two names.
            return await _mediator.Send(new DuplicateAnalysisComponentQuery
                (
                    model.NameEn,
                    model.NameAr,
                    model.ComponentId
                ));
        }

        [HttpPost("UpdateAnalysisComponent")]
        public async Task<AnalysisComponentDto> UpdateAnalysisComponent
            ([FromBody] AnalysisComponentDetailsDto analysisComponent)
        {
            return await _mediator.Send(new UpdateAnalysisComponentCommand
                (
                    analysisComponent
                ));
        }

        /// <summary>
        /// The body is a bare JSON GUID string rather than an object, and it is forwarded as the
        /// delete command's only argument.
        /// </summary>
        [HttpPost("DeleteAnalysisComponent")]
        public async Task<BooleanDto> DeleteAnalysisComponent
            ([FromBody] Guid streamID)
        {
            return await _mediator.Send(new DeleteAnalysisComponentCommand
                (
                    streamID
                ));
        }

        /// <summary>
        /// The Guid route constraint means a segment that does not parse as a GUID never reaches
        /// this action and the request gets 404.
        /// </summary>
        [HttpGet("GetStreamAnalysisByStreamId/{streamID:Guid}")]
        public async Task<List<AnalysisComponentDto>> GetStreamAnalysisByStreamId
            (Guid streamID)
        {
            return await _mediator.Send(new GetStreamAnalysisComponentsQuery
                (
                    streamID
                ));
        }

        [HttpGet("GetStreamAnalysisByComponentId/{ID:Guid}")]
        public async Task<AnalysisComponentDetailsDto> GetStreamAnalysisByComponentId
            (Guid ID)
        {
            return await _mediator.Send(new GetAnalysisByComponentIdQuery
                (
                    ID
                ));

        }

        /// <summary>
        /// Returns the control together with its components for a component id, as shaped by the
        /// query handler.
        /// </summary>
        [HttpGet("GetAnalysisControlByComponentId/{ID:Guid}")]
        public async Task<ControlWithComponentsDto> GetAnalysisControlByComponentId
            (Guid ID)
        {
            return await _mediator.Send(new GetAnalysisControlByComponentIdQuery
                (
                    ID
                ));

        }

    }
}
