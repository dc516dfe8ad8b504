using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Enums;
using Dashboard.Dto.Filters;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.Domain.Enums;

/// <summary>
/// The stored form of the domain enums: the DTO enum numbered alike, or the number itself where
/// no DTO enum exists. Each domain enum has its own stored type, so the pairs do not clash.
/// </summary>
public static class DocumentEnumExtensions
{
    public static FilterTypeEnumDto ToDocumentEnum(this FilterTypeEnum value) => (FilterTypeEnumDto)value;
    public static FilterTypeEnum FromDocumentEnum(this FilterTypeEnumDto value) => (FilterTypeEnum)value;

    public static ColumnTypeEnumDto ToDocumentEnum(this FilterColumnTypeEnum value) => (ColumnTypeEnumDto)value;
    public static FilterColumnTypeEnum FromDocumentEnum(this ColumnTypeEnumDto value) => (FilterColumnTypeEnum)value;

    public static int ToDocumentEnum(this DataSourceEnum value) => (int)value;
    public static DataSourceEnum FromDocumentEnum(this int value) => (DataSourceEnum)value;
}

/// <summary>
/// Marks a type that maps a status enum table; the model picks every type whose first interface
/// this is, creates it and calls its Map.
/// </summary>
public interface IStatusNameEntityBase
{
}

public interface IStatusEntityTypeBase
{
    void Map(ModelBuilder modelBuilder);
}
