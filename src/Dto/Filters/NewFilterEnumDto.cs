namespace Dashboard.Dto.Filters;

/// <summary>
/// Numbered as the FilterTypeEnum member each kind is stored as.
/// </summary>
public enum NewFilterEnumDto
{
    SingleSelectFilter = 4,
    TextFilter = 7,
    DateFilter = 8,
    MultiSelectFilter = 9
}
