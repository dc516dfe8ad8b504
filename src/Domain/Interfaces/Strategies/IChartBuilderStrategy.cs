/*
 * Returns, for one chart type, both a query builder and a configuration builder.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Strategies;

public interface IChartBuilderStrategy
{
    IChartQueryBuilder CreateQueryBuilder(ChartTypeEnum type);
    IChartConfigurationBuilder CreateConfigurationBuilder(ChartTypeEnum type);
}
