/*
 * Exposes the stream-management HTTP endpoints. Each action turns its route values, JSON body or
 * uploaded file into a MediatR query or command, awaits the handler's result and returns it as the
 * response body. The controller holds no state beyond the injected mediator, so all lookup,
 * validation and persistence happen in the handlers. Any exception a handler throws passes
 * unchanged into the ASP.NET Core pipeline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Service.Stream.Commands.CreateStream;
using Dashboard.Backend.Service.Stream.Commands.CreateStreamFromFile;
using Dashboard.Backend.Service.Stream.Commands.DeleteStream;
using Dashboard.Backend.Service.Stream.Commands.UplaodStreamFile;
using Dashboard.Backend.Service.Stream.Commands.UpdateStream;
using Dashboard.Backend.Service.Stream.Queries.GetColumns;
using Dashboard.Backend.Service.Stream.Queries.GetColumnsByStreamId;
using Dashboard.Backend.Service.Stream.Queries.GetDatasources;
using Dashboard.Backend.Service.Stream.Queries.GetStreamDetails;
using Dashboard.Backend.Service.Stream.Queries.GetStreamMinimal;
using Dashboard.Backend.Service.Stream.Queries.GetStreams;
using Dashboard.Backend.Service.Stream.Queries.GetTableSuggegtions;
using Dashboard.Dto.ApiResponse;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.DynamicStream;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Dashboard.Backend.Api.Controllers
{
    /// <summary>
    /// [ApiController] returns a 400 automatically when model binding fails, and [controller]
    /// resolves to "Stream", so every route starts with dashboardApi/Stream/.
    /// </summary>
    [ApiController]
    [Route("dashboardApi/[controller]")]
    public class StreamController : ControllerBase
    {
        #region DI
        private readonly IMediator _mediator;
        public StreamController(IMediator mediator)
        {
            _mediator = mediator;
        }
        #endregion

        #region get
        /// <summary>
        /// datasource has no route constraint, so a non-GUID segment still matches this route and
        /// then fails binding, which gives a 400 rather than a 404.
        /// </summary>
        [HttpGet("GetTableColumns/{tableName}/{datasource}")]
        public async Task<List<TableColumnsDto>> GetTableColumns(string tableName, Guid datasource)
        {
            return await _mediator.Send(new GetColumnsQuery(tableName, datasource));
        }

        /// <summary>
        /// The :Guid constraint rejects a non-GUID segment during routing, so such a request gets a
        /// 404 and never reaches the handler.
        /// </summary>
        [HttpGet("GetColumnsByStreamId/{StreamId:Guid}")]
        public async Task<List<TableColumnsDto>> GetColumnsByStreamId(Guid StreamId)
        {
            return await _mediator.Send(new GetColumnsByStreamIdQuery(StreamId));
        }

        [HttpGet("GetTableSuggestions/{tableName}/{datasource}")]
        public async Task<List<TableColumnSuggestionDto>> GetTableSuggestions(string tableName, Guid datasource)
        {
            return await _mediator.Send(new GetTableSuggestionsQuery(tableName, datasource));
        }

        [HttpGet("GetDataSources")]
        public async Task<List<DdlDto>> GetDataSources()
        {
            return await _mediator.Send(new GetDataSourcesQuery());
        }

        /// <summary>
        /// CreateStream and UpdateStream take the same DynamicStreamDetailsDto body, and the
        /// command type alone picks the handler.
        /// </summary>
        [HttpPost("CreateStream")]
        public async Task<DynamicStreamDto> CreateStream([FromBody] DynamicStreamDetailsDto stream)
        {
            return await _mediator.Send(new CreateStreamCommand(stream));
        }

        [HttpGet("GetStreams")]
        public async Task<List<DynamicStreamDto>> GetStreams()
        {
            return await _mediator.Send(new GetStreamsQuery());
        }

        [HttpGet("GetStreamMinimal/{streamID:Guid}")]
        public async Task<DynamicStreamDto> GetStreamMinimal(Guid streamID)
        {
            return await _mediator.Send(new GetStreamMinimalQuery(streamID));
        }

        [HttpGet("GetStreamDetails/{streamID:Guid}")]
        public async Task<DynamicStreamDetailsDto> GetStreamDetails(Guid streamID)
        {
            return await _mediator.Send(new GetStreamsDetailsQuery(streamID));
        }

        [HttpPost("UpdateStream")]
        public async Task<DynamicStreamDto> UpdateStream([FromBody] DynamicStreamDetailsDto stream)
        {
            return await _mediator.Send(new UpdateStreamCommand(stream));
        }

        /// <summary>
        /// The body is a bare JSON string holding the GUID, quotes included, such as
        /// "3fa85f64-5717-4562-b3fc-2c963f66afa6", not an object with a streamID field.
        /// </summary>
        [HttpPost("DeleteStream")]
        public async Task<BooleanDto> DeleteStream([FromBody] Guid streamID)
        {
            return await _mediator.Send(new DeleteStreamCommand(streamID));
        }
        #endregion

        #region File Stream

        /// <summary>
        /// The file arrives as a multipart form field named File, because [ApiController] infers
        /// form binding for IFormFile parameters.
        /// </summary>
        [HttpPost("UploadStreamFile")]
        public async Task<StreamFilePreviewDto> UploadStreamFile(IFormFile File)
        {
            // The opened read stream is handed to the command and is not disposed here, so the
            // handler is the one that reads and closes it.
            return await _mediator.Send(
                    new UploadStreamFileCommand(File.FileName, File.OpenReadStream())
                    );
        }

        [HttpPost("CreateStreamFromFile")]
        public async Task<DynamicStreamDto> CreateStreamFromFile([FromBody] CreateStreamFromFileUploadDto Model)
        {
            return await _mediator.Send(
                    new CreateStreamFromFileCommand(Model)
                    );
        }

        #endregion
    }
}
