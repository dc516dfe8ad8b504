/*
 * Maps the PieChart type to its builders. AppliesTo is true for that value only, and the two
 * Create methods return a new pie configuration builder and a new pie query builder on every call.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.PieChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;

public class PieChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public PieChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.PieChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new PieChartConfigurationBuilderResolver();

    }

    /// <summary>
    /// The query builder is the only product that needs the injected strategy, which is passed
    /// through as is.
    /// </summary>
    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new PieChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
