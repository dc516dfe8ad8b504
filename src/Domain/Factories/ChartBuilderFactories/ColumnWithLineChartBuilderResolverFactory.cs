/*
 * Supplies the builders for combined column-and-line charts. AppliesTo is true only for
 * ColumnWithLineChart, and each Create call returns a new configuration builder or a new query
 * builder.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ColumnWithLineChart;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;

public class ColumnWithLineChartBuilderResolverFactory : IChartBuilderFactory
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public ColumnWithLineChartBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        // Only the combined type matches here; plain ColumnChart is answered by its own factory.
        return ChartTypeEnum.ColumnWithLineChart == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new ColumnWithLineChartConfigurationBuilderResolver();

    }

    public IChartQueryBuilder CreateQueryBuilder()
    {
        // The strategy from the constructor is passed to the query builder, the only product that
        // takes a dependency.
        return new ColumnWithLineChartQueryBuilderResolver(_queryResolverStrategy);
    }

}
