/*
 * Describes a filter on a component: its id, Order, filter type, both titles, IsManditory and date
 * type.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Enums;

namespace Dashboard.Dto.Filters;

public class GetComponentFilterDto
{
    public Guid Id { get; set; }
    public int Order { get; set; }
    public FilterTypeEnum Type { get; set; }
    public string Title { get; set; }
    public string TitleAr { get; set; }
    public bool IsManditory { get; set; }
    public DateFilterTypeEnumDto DateType { get; set; }
}
