/*
 * Creates a new NewTextFilterTypeQueryResolver on each Create call and claims only
 * FilterTypeEnum.NewText in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeQueryFactories;

public class NewTextFilterTypeQueryResolverFactory : IFilterTypeQueryResolverFactory
{
    public IFilterTypeQueryResolver Create()
    {
        return new NewTextFilterTypeQueryResolver();
    }

    public bool AppliesTo(FilterTypeEnum type)
    {
        // Plain Text does not match here; it is claimed elsewhere, by both
        // TextFilterTypeQueryResolverFactory and OtherFilterTypeQueryResolverFactory.
        return FilterTypeEnum.NewText == type;
    }
}
