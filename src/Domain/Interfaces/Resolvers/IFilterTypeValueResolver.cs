using System.Data.Common;
using Dashboard.Dto.Filters;

namespace Dashboard.Backend.Domain.Interfaces.Resolvers
{
    /// <summary>
    /// Resolve returns an unnamed string pair, read by position. Keys and Values are also settable
    /// properties on the resolver itself.
    /// </summary>
    public interface IFilterTypeValueResolver
    {
        /// <summary>
        /// Gets or sets the keys.
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        string Keys { get; set; }

        /// <summary>
        /// Gets or sets the values.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        string Values { get; set; }

        /// <summary>
        /// Resolves the specified filter value dto.
        /// </summary>
        /// <param name="filterValueDto">The filter value dto.</param>
        (string, string) Resolve(FilterValueDto filterValueDto);
    }
}
