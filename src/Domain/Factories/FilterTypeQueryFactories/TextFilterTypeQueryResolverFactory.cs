/*
 * Creates a new TextFilterTypeQueryResolver on each Create call and claims only
 * FilterTypeEnum.Text in AppliesTo.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeQueryResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeQueryFactories;

public class TextFilterTypeQueryResolverFactory : IFilterTypeQueryResolverFactory
{
    public IFilterTypeQueryResolver Create()
    {
        return new TextFilterTypeQueryResolver();
    }

    public bool AppliesTo(FilterTypeEnum type)
    {
        // OtherFilterTypeQueryResolverFactory also returns true for Text, so the caller's order of
        // selection decides which of the two resolvers is used.
        return FilterTypeEnum.Text == type;
    }
}
