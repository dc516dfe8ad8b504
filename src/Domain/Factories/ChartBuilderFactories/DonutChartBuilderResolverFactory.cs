/*
 * Supplies the builders for donut charts. AppliesTo accepts only DonutChart, and each Create call
 * returns a new configuration builder or a new query builder, so no builder state carries over
 * between calls.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.DonutChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;

public class DonutChartBuilderResolverFactory : IChartBuilderFactory
{
    /// <summary>
    /// Injected once and passed into every query builder this factory creates; the factory itself
    /// never calls it.
    /// </summary>
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public DonutChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.DonutChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new DonutChartConfigurationBuilderResolver();

    }

    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new DonutChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
