/*
 * Serves Sankey diagrams, and AppliesTo matches only SankeyDiagram. CreateConfigurationBuilder
 * returns a new configuration builder with no dependencies. CreateQueryBuilder returns a new query
 * builder wired to the strategy given to the constructor.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.SankeyDiagram;

namespace Dashboard.Backend.Domain.Factories.ChartBuilderFactories;
public class SankeyDiagramBuilderResolverFactory : IChartBuilderFactory
{
    /// <summary>
    /// Held for the factory's lifetime and shared by every query builder it creates.
    /// </summary>
    private readonly IQueryRunnerStrategy _queryResolverStrategy;

    public SankeyDiagramBuilderResolverFactory(IQueryRunnerStrategy queryResolverStrategy)
    {
        _queryResolverStrategy = queryResolverStrategy;
    }

    public bool AppliesTo(ChartTypeEnum type)
    {
        return ChartTypeEnum.SankeyDiagram == type;
    }

    public IChartConfigurationBuilder CreateConfigurationBuilder()
    {
        return new SankeyDiagramConfigurationBuilderResolver();

    }

    public IChartQueryBuilder CreateQueryBuilder()
    {
        return new SankeyDiagramQueryBuilderResolver(_queryResolverStrategy);
    }

}
