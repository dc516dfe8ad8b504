/*
 * Provides the split packed bubble chart builders, and AppliesTo matches only the
 * SplitPackedBubbleChart value. Configuration and query builders are created anew on each call,
 * and only the query builder is handed the injected strategy.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.SplitPackedBubbleChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;

public class SplitPackedBubbleChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public SplitPackedBubbleChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.SplitPackedBubbleChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new SplitPackedBubbleChartConfigurationBuilderResolver();

    }

    /// <summary>
    /// Every query builder from here receives the same strategy instance that the factory was
    /// constructed with.
    /// </summary>
    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new SplitPackedBubbleChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
