/*
 * Column roles in a stream, numbered from 1, so 0 names no role.
 */
namespace Dashboard.Dto.Enums;

public enum DynamicStreamColumnTypeEnumDto
{
    MeasureType = 1,
    DimensionType = 2,
    TimeType = 3
}
