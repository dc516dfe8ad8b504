/*
 * Creates the stacked chart builders, and AppliesTo claims only the StackedChart type. Each Create
 * call constructs a new builder: the query builder gets the strategy passed to the constructor,
 * and the configuration builder gets nothing.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.StackedChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;
public class StackedChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public StackedChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        // Tests for equality alone, so no other chart type value makes this return true.
        return ChartTypeEnum.StackedChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new StackedChartConfigurationBuilderResolver();

    }

    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new StackedChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
