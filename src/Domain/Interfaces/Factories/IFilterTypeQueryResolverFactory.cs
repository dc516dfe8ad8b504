/*
 * Factory tied to filter types: AppliesTo checks a FilterTypeEnum, and Create returns the matching
 * query resolver.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Factories
{
    public interface IFilterTypeQueryResolverFactory
    {
        IFilterTypeQueryResolver Create();
        bool AppliesTo(FilterTypeEnum type);
    }
}
