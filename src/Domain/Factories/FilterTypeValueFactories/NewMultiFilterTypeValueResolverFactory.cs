/*
 * Creates a new NewMultiFilterTypeValueResolver on each Create call and claims only
 * FilterTypeEnum.NewMulti in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeValueFactories
{
    public class NewMultiFilterTypeValueResolverFactory : IFilterTypeValueResolverFactory
    {
        public IFilterTypeValueResolver Create()
        {
            return new NewMultiFilterTypeValueResolver();
        }
        public bool AppliesTo(FilterTypeEnum type)
        {
            // Plain Multi does not match here; it goes to the Multi or Advanced value resolver
            // factories.
            return FilterTypeEnum.NewMulti == type;
        }
    }
}
