/*
 * Request carrying an uploaded file's name and content stream, answered with a file preview.
 */
using MediatR;

namespace Dashboard.Backend.Service.Stream.Commands.UplaodStreamFile
{
    public record UploadStreamFileCommand(string FileName, System.IO.Stream FileStream) : IRequest<global::Dashboard.Dto.DynamicStream.StreamFilePreviewDto>
    {
        
    }
    
}
