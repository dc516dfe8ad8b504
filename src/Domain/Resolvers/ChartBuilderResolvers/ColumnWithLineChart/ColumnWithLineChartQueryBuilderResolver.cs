/*
 * Column-with-line query builder that tags each row with a ChartType literal, so the same data
 * comes back once for the column and once for the line.
 */
using Dashboard.Backend.Domain.Interfaces.Strategies;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ColumnWithLineChart;

public class ColumnWithLineChartQueryBuilderResolver : ChartQueryBuilderBase
{
    public ColumnWithLineChartQueryBuilderResolver(IQueryRunnerStrategy queryResolverStrategy) : base(
        queryResolverStrategy)
    {
    }

    protected override string GenerateBaseQuery(AliasModeEnum AliasMode = AliasModeEnum.None)
    {
        // Every "from", in any letter case, gets the literal inserted before it; for example,
        // SELECT a FROM t becomes SELECT a , 'column' AS ChartType FROM t, then UNION, then the
        // same query with 'line'.
        return base.GenerateBaseQuery(AliasMode).Replace("from", ", 'column' AS ChartType \nFROM",StringComparison.OrdinalIgnoreCase)+"\nUNION\n" +base.GenerateBaseQuery(AliasMode).Replace("from", ", 'line' AS ChartType \nFROM", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Two rows per group, one for each ChartType value.
    /// </summary>
    protected override int RowsPerGroup => 2;

    protected override string GenerateSelectColumns(AliasModeEnum AliasMode)
    {
        return AliasMode == AliasModeEnum.OnlyAlias
            ? base.GenerateSelectColumns(AliasMode) + "\n\t, ChartType"
            : base.GenerateSelectColumns(AliasMode);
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
