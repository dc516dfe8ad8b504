/*
 * Turns a filter's selected key/value pairs into two comma-separated lists. Keys are single-quoted
 * with their quotes doubled; values are wrapped in doubled quote pairs with their quotes
 * quadrupled. Keys and Values start empty and each call appends to them; a null filter or pair
 * list adds nothing.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers
{
    public class MultiFilterTypeValueResolver : IFilterTypeValueResolver
    {
        public string Keys { get; set; } = "";
        public string Values { get; set; } = "";

        public (string, string) Resolve(FilterValueDto filterValueDto)
        {
            foreach (var selectKeyValue in filterValueDto?.SelectKeyValue ?? new List<KeyValuePair<string, string>>())
            {
                var value = selectKeyValue.Value?.Replace("'", "''''");
                var key = selectKeyValue.Key?.Replace("'", "''");
                // A single pair ("7","null") gives Keys "'7'" and Values "''null''", which reads
                // "null" once its quote pairs are removed.
                Values = Values + (Values == "" ? "''" + value + "''" : " , ''" + value + "''");
                Keys = Keys + (Keys == "" ? "'" + key + "'" : " , '" + key + "'");
            }

            return (Keys, Values);
        }
    }
}
