/*
 * Asks for a stream built from an uploaded file by FileId, with both stream names, table name,
 * short name and per-column header settings.
 */
namespace Dashboard.Dto.DynamicStream;

public class CreateStreamFromFileUploadDto
{
    public Guid DataSourceId { get; set; }
    public string FileId { get; set; }
    public string StreamNameAr { get; set; }
    public string StreamNameEn { get; set; }
    public string TableName { get; set; }
    public string TableShortName { get; set; }
    public List<TableColumnsDto> Header { get; set; }
}
