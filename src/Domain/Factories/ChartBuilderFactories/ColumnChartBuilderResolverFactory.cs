/*
 * Pairs the column chart type with its two builders. AppliesTo says whether a chart type is the
 * column chart, and the two Create methods hand out a fresh configuration builder and a fresh
 * query builder for it.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ColumnChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;

public class ColumnChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public ColumnChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.ColumnChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new ColumnChartConfigurationBuilderResolver();

    }

    /// <summary>
    /// Every query builder made here shares the one strategy injected at construction; the
    /// configuration builder needs none.
    /// </summary>
    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new ColumnChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
