/*
 * Hands out new line chart configuration and query builders, and AppliesTo reports that it serves
 * LineChart alone.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.LineChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;
public class LineChartBuilderResolverFactory : IChartBuilderFactory
{
    /// <summary>
    /// The single dependency, set in the constructor and passed unchanged to each line chart query
    /// builder; the configuration builder is built without it.
    /// </summary>
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public LineChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        // An equality test on the enum, so exactly one chart type selects this factory.
        return ChartTypeEnum.LineChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new LineChartConfigurationBuilderResolver();

    }

    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new LineChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
