/*
 * A queryable table on a DataSource, with names in two languages, an optional short name, its
 * measure, date and dimension columns, and the filters defined over it; deletion is soft, through
 * a flag and date.
 */
using Dashboard.Backend.Domain.Models.Filters;

namespace Dashboard.Backend.Domain.Models;

public class DynamicStream : Entity
{
    public string TableName { get; set; } //primary
    public string? StreamNameEn { get; set; }
    public string? StreamNameAr { get; set; }
    public string? TableShortName { get; set; }

    public List<ColumnField>? Measures { get; set; }
    public List<ColumnField>? DateDimensions { get; set; }
    public List<ColumnField>? Dimensions { get; set; }

    //Foreign Key
    public DataSource DataSource { get; set; }
    public Guid DataSourceId { get; set; }
    public bool IsDeleted { get; set; } = false;
    public DateTime? DeletedDate { get; set; }

    public List<Filter> Filters { get; set; }
}
