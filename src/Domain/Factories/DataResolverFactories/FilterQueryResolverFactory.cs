/*
 * Builds the FilterDataResolver that is used when the type being resolved is FilterQuery. Create
 * hands each new resolver the query runner strategy that was injected into this factory.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Resolvers.DataResolvers;
using Dashboard.Dto.Filters;
using Microsoft.Extensions.Options;

namespace Dashboard.Backend.Domain.Factories.DataResolverFactories;

public class FilterQueryResolverFactory : IDataResolverFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;
    private readonly IFilterResolver _filterResolver;
    private readonly IOptions<DashboardSettings> _appSettings;
    public FilterQueryResolverFactory(
        IQueryRunnerStrategy queryResolverStrategy,
        IFilterResolver filterResolver,
        IOptions<DashboardSettings> appSettings
        )
    {
        _queryResolverStrategy = queryResolverStrategy;
        _filterResolver = filterResolver;
        _appSettings = appSettings;

    }
    public IDataResolver Create()
    {

        return new FilterDataResolver(_queryResolverStrategy);
    }

    public bool AppliesTo(Type type)
    {
        // This is an exact type comparison, unlike the interface check in
        // ChartDataResolverFactory, so a class derived from FilterQuery would not match.
        return type == typeof(FilterQuery);
    }
}
