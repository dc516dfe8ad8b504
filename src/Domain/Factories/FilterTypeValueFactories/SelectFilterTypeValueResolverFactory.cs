/*
 * Creates a new SelectFilterTypeValueResolver on each Create call and claims only
 * FilterTypeEnum.Select in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeValueFactories
{
    public class SelectFilterTypeValueResolverFactory : IFilterTypeValueResolverFactory
    {
        public IFilterTypeValueResolver Create()
        {
            return new SelectFilterTypeValueResolver();
        }
        public bool AppliesTo(FilterTypeEnum type)
        {
            // Any other filter type returns false, so Select values are handled only by this
            // resolver among the value factories here.
            return FilterTypeEnum.Select == type;
        }
    }
}
