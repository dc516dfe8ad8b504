/*
 * Pie chart query builder that leads with a constant NewPie column.
 */
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.PieChart
{
    public class PieChartQueryBuilderResolver : ChartQueryBuilderBase
    {
        public PieChartQueryBuilderResolver(IQueryRunnerStrategy queryResolverStrategy) : base(queryResolverStrategy){
        }

        /// <summary>
        /// Drops the second X axis and OneAxisMode, so selection, GROUP BY and date ordering use
        /// the first axis only.
        /// </summary>
        protected override string GetFirstColumnAndSecondColumn(bool isSelect, AliasModeEnum AliasMode)
        {
            return TryGetDateFormat(QueryBuilderModel.FirstXAxis, AliasMode);
        }

        protected override List<string> GenerateStaticSelectColumnsFirst()
        {
            return new() { "'NewPie' AS NewPie" };
        }

        protected override string OrderByForTopOption()
        {
            // Position 3 is the first Y aggregate, after NewPie and the first X axis.
            return "3";
        }
    }
}
