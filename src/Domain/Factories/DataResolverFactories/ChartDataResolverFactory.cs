/*
 * Builds the data resolver used for chart components. AppliesTo accepts any type that lists IChart
 * among its interfaces. Create gives each new ChartDataResolver the query runner strategy, filter
 * resolver, settings and HTTP context accessor, which are injected once into this factory and
 * shared by every resolver it makes.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Resolvers.DataResolvers;
using Dashboard.Dto.Controls;

using Dashboard.Dto.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace Dashboard.Backend.Domain.Factories.DataResolverFactories;

public class ChartDataResolverFactory : IDataResolverFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;
    private readonly IFilterResolver _filterResolver;
    private readonly IOptions<DashboardSettings> _appSettings;
    private readonly IHttpContextAccessor _httpContextAccessor;
    public ChartDataResolverFactory(
        IQueryRunnerStrategy queryResolverStrategy,
        IFilterResolver filterResolver,
        IOptions<DashboardSettings> appSettings,
        IHttpContextAccessor httpContextAccessor
        )
    {
        _queryResolverStrategy = queryResolverStrategy;
        _filterResolver = filterResolver;
        _appSettings = appSettings;
        _httpContextAccessor = httpContextAccessor;

    }
    public IDataResolver Create()
    {

        // Each call returns a new resolver, but all of them share the same injected dependency
        // instances, so their lifetimes are those of this factory.
        return new ChartDataResolver(_queryResolverStrategy, _filterResolver, _appSettings, _httpContextAccessor);
    }

    public bool AppliesTo(Type type)
    {
        // GetInterfaces includes interfaces inherited from base types, so AnalysisComponent and
        // GeneralComponent both match through their IChart declaration.
        return type.GetInterfaces().Contains(typeof(IChart));
    }
}
