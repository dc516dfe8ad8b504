/*
 * Carries one applied filter: its id and type, and the chosen values as strings or key-value
 * pairs. It also holds a column name and column type that go with IsOnTheRunFilter.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Dto.Filters;

public class FilterValueDto
{
    public Guid Id { get; set; }
    public string[] Values { get; set; }
    public List<KeyValuePair<string, string>> SelectKeyValue { get; set; }
    public FilterTypeEnum Type { get; set; }
    public bool IsOnTheRunFilter { get; set; }
    public string OnTheRunColumnName { get; set; }
    public FilterColumnTypeEnum OnTheRunColumnType { get; set; }
}
