/*
 * Same pattern for filter values: AppliesTo checks a FilterTypeEnum, and Create returns the
 * matching value resolver.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Factories
{
    public interface IFilterTypeValueResolverFactory
    {
        IFilterTypeValueResolver Create();
        bool AppliesTo(FilterTypeEnum type);
    }
}
