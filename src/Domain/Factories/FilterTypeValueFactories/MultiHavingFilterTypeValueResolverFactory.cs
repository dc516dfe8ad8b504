/*
 * Creates a new MultiHavingFilterTypeValueResolver on each Create call and claims only
 * FilterTypeEnum.MultiHavingRange in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeValueFactories
{
    public class MultiHavingFilterTypeValueResolverFactory : IFilterTypeValueResolverFactory
    {
        public IFilterTypeValueResolver Create()
        {
            return new MultiHavingFilterTypeValueResolver();
        }
        public bool AppliesTo(FilterTypeEnum type)
        {
            // Plain Multi and NewMulti are not matched here; other factories in this folder claim
            // those values.
            return type == FilterTypeEnum.MultiHavingRange;
        }
    }
}
