/*
 * Returns the filter's first plain value as Values, or null when the filter or its values are null
 * or empty. Keys is returned too, but this class never sets it.
 */
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;
using System.Linq;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

public class OtherFilterTypeValueResolver : IFilterTypeValueResolver
{
    public string Keys { get; set; }
    public string Values { get; set; }

    public (string, string) Resolve(FilterValueDto filterValueDto)
    {
        Values = filterValueDto?.Values?.FirstOrDefault();
        return (Keys, Values);
    }
}
