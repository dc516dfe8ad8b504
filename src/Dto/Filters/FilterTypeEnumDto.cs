namespace Dashboard.Dto.Filters;

/// <summary>
/// Filter types that exist only in a request, numbered after the last FilterTypeEnum member.
/// </summary>
public enum FilterTypeEnumDto
{
    OnTheRunCheckBoxFilter = 10
}
