/*
 * Builds the heatmap pair of chart builders on demand, and AppliesTo answers true only for
 * HeatMapChart. Every call to a Create method yields a new instance, so builders are never shared
 * between calls.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.HeatmapChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;
public class HeatmapChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public HeatmapChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.HeatMapChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new HeatmapChartConfigurationBuilderResolver();

    }

    /// <summary>
    /// The query builder receives the strategy held since construction, which is the only
    /// dependency this factory carries.
    /// </summary>
    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new HeatmapChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
