/*
 * Creates a new MultiFilterTypeValueResolver on each Create call and claims the
 * FilterTypeEnum.Multi filter type in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeValueFactories
{
    public class MultiFilterTypeValueResolverFactory : IFilterTypeValueResolverFactory
    {
        public IFilterTypeValueResolver Create()
        {
            return new MultiFilterTypeValueResolver();
        }
        public bool AppliesTo(FilterTypeEnum type)
        {
            // AdvancedFilterTypeValueResolverFactory matches Multi as well, so whichever factory
            // the caller picks first determines the resolver.
            return FilterTypeEnum.Multi == type;
        }
    }
}
