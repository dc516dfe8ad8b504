/*
 * Creates a new MultiFilterTypeQueryResolver on each Create call and claims only
 * FilterTypeEnum.Multi in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeQueryFactories;

public class MultiFilterTypeQueryResolverFactory : IFilterTypeQueryResolverFactory
{
    public IFilterTypeQueryResolver Create()
    {
        return new MultiFilterTypeQueryResolver();
    }

    public bool AppliesTo(FilterTypeEnum type)
    {
        // MultiHavingRange and NewMulti are not matched here; separate factories in this folder
        // claim them.
        return FilterTypeEnum.Multi == type;
    }
}
