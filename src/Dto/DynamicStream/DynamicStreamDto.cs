/*
 * Identifies a stream by its id, data source, table name, short name and both stream names.
 */
namespace Dashboard.Dto.DynamicStream;

public class DynamicStreamDto
{
    public Guid Id { get; set; }
    public Guid DataSourceId { get; set; }
    public string TableName { get; set; }
    public string TableShortName { get; set; }
    public string StreamNameAr { get; set; }
    public string StreamNameEn { get; set; }
}
