/*
 * Handles a stream file upload without awaiting anything. The Excel helper first writes the
 * incoming stream to a file and returns its path. That path is then read back to build the
 * preview, and the result is wrapped in an already completed task.
 */
using Dashboard.Backend.Helpers;
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.UplaodStreamFile
{
    public class UploadStreamFileCommandHandler : IRequestHandler<UploadStreamFileCommand, global::Dashboard.Dto.DynamicStream.StreamFilePreviewDto>
    {
        /// <summary>
        /// The cancellation token is not consulted, because all the work runs synchronously before
        /// the task is returned.
        /// </summary>
        public Task<global::Dashboard.Dto.DynamicStream.StreamFilePreviewDto> Handle(UploadStreamFileCommand request, CancellationToken cancellationToken)
        {
            var filePath = ExcelHelper.CreateExcelFromStream(request.FileName, "UploadStream", request.FileStream, false);
            return Task.FromResult(ExcelHelper.GetExcelPreviewFromPath(filePath, 5));
        }
    }
}
