/*
 * Carries one filter's selected state by Id: its raw string values, a list of key-value string
 * pairs, and its filter type.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Models.Controls;

public class StreamControlFilters
{
    public Guid Id { get; set; }
    public string[] Values { get; set; }
    public List<KeyValuePair<string, string>> SelectKeyValue { get; set; }
    public FilterTypeEnum Type { get; set; }

}
