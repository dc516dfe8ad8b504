/*
 * When the first selected pair has a non-blank value, stores that pair's key as Values. Otherwise
 * Values keeps what it held, null on a fresh instance. Keys is never set.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers
{
    public class SelectFilterTypeValueResolver : IFilterTypeValueResolver
    {
        public string Keys { get; set; }
        public string Values { get; set; }

        public (string, string) Resolve(FilterValueDto filterValueDto)
        {
            if (!string.IsNullOrWhiteSpace(filterValueDto?.SelectKeyValue?.FirstOrDefault().Value))
                Values = filterValueDto.SelectKeyValue[0].Key;
            return (Keys, Values);
        }
    }
}
