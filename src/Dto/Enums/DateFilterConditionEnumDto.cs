namespace Dashboard.Dto.Enums;

/// <summary>
/// Numbered as DateConditionEnum.
/// </summary>
public enum DateFilterConditionEnumDto
{
    GreaterThanOrEqual = 3,
    LessThanOrEqual = 5
}
