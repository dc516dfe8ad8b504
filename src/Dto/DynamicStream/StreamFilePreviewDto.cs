/*
 * Shows an uploaded file by its id, column headers and rows of strings.
 */
namespace Dashboard.Dto.DynamicStream;

public class StreamFilePreviewDto
{
    public string FileId { get; set; }
    public List<TableColumnsDto> Header { get; set; }
    public List<List<string>> PreviewData { get; set; }
}
