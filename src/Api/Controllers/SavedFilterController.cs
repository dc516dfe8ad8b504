/*
 * Lists, adds and deletes saved filters for the calling user under dashboardApi/SavedFilter. Each
 * action reads the caller's GUID from HttpContext and sends it with the request data to a MediatR
 * command or query, then returns the handler's result unchanged.
 */
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Service.SavedFilters.Commands.AddSavedFilter;
using Dashboard.Backend.Service.SavedFilters.Commands.DeleteSavedFilter;
using Dashboard.Backend.Service.SavedFilters.Queries.GetSavedTableFilter;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.SavedFilters;

namespace Dashboard.Backend.Api.Controllers
{
    [ApiController]
    [Route("dashboardApi/[controller]")]
    public class SavedFilterController(IMediator mediator) : ControllerBase
    {
        private readonly IMediator _mediator = mediator;

        /// <summary>
        /// Id has no Guid route constraint, so a non-GUID segment still matches this route, fails
        /// model binding, and the ApiController attribute then answers 400.
        /// </summary>
        [HttpGet("GetSavedFilter/{Id}/{IsAdvancedFilter:bool}")]
        public async Task<List<SavedFilterDto>> GetTableSavedFilter
            (Guid Id, bool IsAdvancedFilter)
        {
            return await _mediator.Send(new GetSavedFilterQuery
                (
                    HttpContext.GetUserGuid(),
                    Id,
                    IsAdvancedFilter
                ));
        }

        [HttpPost("NewSavedFilter")]
        public async Task<SavedFilterDto> NewSavedTableFilter
            ([FromBody] NewSavedFilterDto model)
        {
            return await _mediator.Send(new AddSavedFilterCommand
                (
                    HttpContext.GetUserGuid(),
                    model
                ));
        }

        /// <summary>
        /// The body is a GuidDto object, and only its Guid property is forwarded together with the
        /// caller's GUID.
        /// </summary>
        [HttpPost("DeleteSavedFilter")]
        public async Task<BooleanDto> DeleteSavedTableFilter
            ([FromBody] GuidDto model)
        {
            return await _mediator.Send(new DeleteSavedFilterCommand
                (
                    HttpContext.GetUserGuid(),
                    model.Guid
                ));
        }
    }
}
