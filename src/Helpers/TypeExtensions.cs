/*
 * Maps a type to a column type by its lowercased name: Int16, Int32, Int64, Double and Decimal
 * become numeric, DateTime becomes date-time, and any other type becomes string.
 */
using Dashboard.Dto.Enums;

namespace Dashboard.Backend.Helpers;

public static class TypeExtensions
{
    public static ColumnTypeEnumDto ToColumnTypeEnum(this Type type)
    {
        return type.Name.ToLower() switch
        {
            "int16" or "int32" or "int64" or "float" or "double" or "decimal" => ColumnTypeEnumDto.NumericType,
            "datetime" or "date" => ColumnTypeEnumDto.DateTimeType,
            _ => ColumnTypeEnumDto.StringType
        };
    }
}
