/*
 * Sankey query builder that uses the base SQL generation with a constant Zero_Column first.
 */
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.SankeyDiagram
{
    public class SankeyDiagramQueryBuilderResolver : ChartQueryBuilderBase
    {
        public SankeyDiagramQueryBuilderResolver(IQueryRunnerStrategy queryResolverStrategy) : base(queryResolverStrategy){
        }

        protected override List<string> GenerateStaticSelectColumnsFirst()
        {
            return new() { "0 AS Zero_Column" };
        }

        protected override string OrderByForTopOption()
        {
            // Limits order by position 4, the first Y aggregate after Zero_Column and both X-axis
            // columns.
            return "4";
        }

    }
}
