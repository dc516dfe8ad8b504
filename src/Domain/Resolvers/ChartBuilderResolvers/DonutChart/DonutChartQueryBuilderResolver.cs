/*
 * Donut chart query builder that supplies the static column 0 AS Zero_Column and the order-by text
 * "4" to the hooks of ChartQueryBuilderBase.
 */
using Dashboard.Backend.Domain.Interfaces.Strategies;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.DonutChart;

public class DonutChartQueryBuilderResolver : ChartQueryBuilderBase
{
    public DonutChartQueryBuilderResolver(IQueryRunnerStrategy queryResolverStrategy) : base(queryResolverStrategy)
    {
    }

    protected override List<string> GenerateStaticSelectColumnsFirst()
    {
        return new List<string> { "0 AS Zero_Column" };
    }

    protected override string OrderByForTopOption()
    {
        return "4";
    }
}
