namespace Dashboard.Dto.Enums;

/// <summary>
/// StartDate and EndDate are numbered as DateTypeEnum; Single, Range and Other describe older date
/// filters by their titles.
/// </summary>
public enum DateFilterTypeEnumDto
{
    StartDate = 1,
    EndDate = 2,
    Single = 3,
    Range = 4,
    Other = 5
}
