/*
 * Factory for one chart type: AppliesTo checks a ChartTypeEnum, and the Create methods return that
 * type's query and configuration builders.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces.Factories
{
    public interface IChartBuilderFactory
    {
        IChartQueryBuilder CreateQueryBuilder();
        IChartConfigurationBuilder CreateConfigurationBuilder();
        bool AppliesTo(ChartTypeEnum type);
    }
}
