/*
 * Joins a filter's pair values and keys into plain comma lists with no quoting, replacing Keys and
 * Values on each call. Pairs ("1","a") and ("2","b") give ("1,2", "a,b"), and a missing pair list
 * gives two empty strings.
 */
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;
using Dashboard.Backend.Domain.Models.Enums;
using System.Linq;
using System;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

public class NewMultiFilterTypeValueResolver : IFilterTypeValueResolver
{
    public string Keys { get; set; }
    public string Values { get; set; }

    public (string, string) Resolve(FilterValueDto filterValueDto)
    {
        Values = string.Join(",", filterValueDto.SelectKeyValue?.Select(x => x.Value) ?? Array.Empty<string>());
        Keys = string.Join(",", filterValueDto.SelectKeyValue?.Select(x => x.Key) ?? Array.Empty<string>());
        return (Keys, Values);
    }
}
