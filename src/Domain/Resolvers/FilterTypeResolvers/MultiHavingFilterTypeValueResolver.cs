/*
 * Returns raw filter input with no quoting. When pairs are present, their values and keys are
 * joined with plain commas. Otherwise the first plain value is used and Keys is left as it was;
 * with neither, both come back null.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers
{
    public class MultiHavingFilterTypeValueResolver : IFilterTypeValueResolver
    {
        public string Keys { get; set; }
        public string Values { get; set; }

        public (string, string) Resolve(FilterValueDto filterValueDto)
        {
            if (filterValueDto.SelectKeyValue != null && filterValueDto.SelectKeyValue.Count > 0)
            {
                Values = string.Join(",", filterValueDto.SelectKeyValue?.Select(x => x.Value));
                Keys = string.Join(",", filterValueDto.SelectKeyValue?.Select(x => x.Key));
                return (Keys, Values);
            }

            if (filterValueDto.Values != null && filterValueDto.Values.Length > 0)
            {
                // Keys is not set on this path, so a fresh instance returns null keys alongside
                // the value.
                Values = filterValueDto.Values.FirstOrDefault();
                return (Keys, Values);
            }
            return (null, null);

        }

    }
}
