/*
 * Returns the IFilterTypeQueryResolver chosen for a given FilterTypeEnum value.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Strategies;

public interface IFilterTypeQueryResolverStrategy
{
    IFilterTypeQueryResolver Create(FilterTypeEnum type);
}
