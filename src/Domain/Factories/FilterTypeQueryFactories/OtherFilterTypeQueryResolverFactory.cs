/*
 * Creates a new OtherFilterTypeQueryResolver on each Create call and serves the older Date, Text
 * and Drill filter types through one shared resolver.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeQueryFactories;

public class OtherFilterTypeQueryResolverFactory : IFilterTypeQueryResolverFactory
{
    public IFilterTypeQueryResolver Create()
    {
        return new OtherFilterTypeQueryResolver();
    }

    public bool AppliesTo(FilterTypeEnum type)
    {
        // Text also matches TextFilterTypeQueryResolverFactory, so which resolver handles Text
        // depends on how the caller chooses among matching factories.
        return type is FilterTypeEnum.Date
            or FilterTypeEnum.Text
            or FilterTypeEnum.Drill;
    }
}
