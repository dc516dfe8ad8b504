namespace Dashboard.Dto.Enums;

/// <summary>
/// StringType, NumericType and DateTimeType are numbered as FilterColumnTypeEnum Text, Number and
/// Date. The other names are aliases: a previewed column type is also its stream role, so a string
/// column becomes a dimension, a numeric one a measure and a date one a date dimension.
/// </summary>
public enum ColumnTypeEnumDto
{
    Empty = 0,
    StringType = 1,
    NumericType = 2,
    DateTimeType = 3,
    BooleanType = 4,
    NumberType = NumericType,
    DIMENSION = StringType,
    MESURE = NumericType,
    DATE_DIMENSION = DateTimeType
}
