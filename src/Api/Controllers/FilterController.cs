/*
 * Creates, updates, deletes and lists filters for a dynamic stream under dashboardApi/Filter.
 * Create and update take a raw JObject, read its integer FilterType to pick the text, date or
 * multi-select shape, then convert the same JObject into the matching DTO and send the matching
 * MediatR command with the caller's GUID. Because the body is only typed after dispatch, every
 * filter type shares one endpoint for create and one for update.
 */
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Service.Filters.Commands.CreateDateFilter;
using Dashboard.Backend.Service.Filters.Commands.CreateMultiSelectFilter;
using Dashboard.Backend.Service.Filters.Commands.CreateTextFilter;
using Dashboard.Backend.Service.Filters.Commands.DeleteFilter;
using Dashboard.Backend.Service.Filters.Commands.UpdateDateFilter;
using Dashboard.Backend.Service.Filters.Commands.UpdateMultiSelectFilter;
using Dashboard.Backend.Service.Filters.Commands.UpdateTextFilter;
using Dashboard.Backend.Service.Filters.Queries.GetFiltersByDynamicStreamId;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.Filters;
using Newtonsoft.Json.Linq;
using System;

namespace Dashboard.Backend.Api.Controllers
{
    [ApiController]
    [Route("dashboardApi/[controller]")]
    public class FilterController(IMediator mediator) : ControllerBase
    {
        private readonly IMediator _mediator = mediator;

        /// <summary>
        /// Both route segments are required, so dynamicStreamId must be a GUID and GetFiltersData
        /// must be true or false for this action to match.
        /// </summary>
        [HttpGet("GetFiltersByDynamicStreamId/{dynamicStreamId:Guid}/{GetFiltersData:bool}")]
        public async Task<GetNewFiltersDetailsDto> GetFiltersByDynamicStreamId
            (Guid dynamicStreamId, bool GetFiltersData = false)
        {
            return await _mediator.Send(new GetFiltersByDynamicStreamIdQuery
                (
                    dynamicStreamId,
                    GetFiltersData
                ));
        }


        [HttpPost("CreateFilter")]
        public async Task<GuidDto> CreateFilter
            ([FromBody] JObject model)
        {
            // The lookup of FilterType through the JObject indexer is case-sensitive, so a body
            // that sends filterType is not read under that key.
            var filterType = model.Value<int>("FilterType");

            // Casting to the enum accepts any integer, so values that match none of the three
            // cases reach the discard arm and throw a plain Exception; for example, 1 maps to
            // TextFilter only if that is the member's numeric value.
            return (NewFilterEnumDto)filterType switch
            {
                NewFilterEnumDto.TextFilter => await _mediator.Send(new CreateTextFilterCommand(model.ToObject<NewTextFilterDto>(), this.HttpContext.GetUserGuid(), false)),
                NewFilterEnumDto.DateFilter => await _mediator.Send(new CreateDateFilterCommand(model.ToObject<NewDateFilterDto>(), this.HttpContext.GetUserGuid(), false)),
                NewFilterEnumDto.MultiSelectFilter => await _mediator.Send(new CreateMultiSelectFilterCommand(model.ToObject<NewMultiSelectFilterDto>(), this.HttpContext.GetUserGuid(), false)),
                _ => throw new Exception("Please choose a valid filter type"),
            };
        }
        [HttpPost("UpdateFilter")]
        public async Task<BooleanDto> UpdateFilter
            ([FromBody] JObject model)
        {
            var filterType = model.Value<int>("FilterType");
            // Uses the same dispatch as CreateFilter, but the update commands take only the DTO
            // and the user GUID, with no third flag.
            return (NewFilterEnumDto)filterType switch
            {
                NewFilterEnumDto.TextFilter => await _mediator.Send(new UpdateTextFilterCommand(model.ToObject<NewTextFilterDto>(), this.HttpContext.GetUserGuid())),
                NewFilterEnumDto.DateFilter => await _mediator.Send(new UpdateDateFilterCommand(model.ToObject<NewDateFilterDto>(),this.HttpContext.GetUserGuid())),
                NewFilterEnumDto.MultiSelectFilter => await _mediator.Send(new UpdateMultiSelectFilterCommand(model.ToObject<NewMultiSelectFilterDto>(), this.HttpContext.GetUserGuid())),
                _ => throw new Exception("Please choose a valid filter type"),
            };
        }

        /// <summary>
        /// Expects a bare JSON GUID body, whereas SavedFilterController's delete wraps its id in a
        /// GuidDto object.
        /// </summary>
        [HttpPost("DeleteFilter")]
        public async Task<BooleanDto> DeleteFilter
            ([FromBody] Guid filterId)
        {
            return await _mediator.Send(new DeleteFilterCommand
                (
                    filterId
                ));
        }

    }
}
