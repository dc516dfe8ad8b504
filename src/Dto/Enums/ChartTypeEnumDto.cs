/*
 * Chart types a request can name; no member has value 5 or 6, so casting either of those numbers
 * gives an unnamed value.
 */
namespace Dashboard.Dto.Enums;

/// <summary>
/// Numbered as ChartTypeEnum.
/// </summary>
public enum ChartTypeEnumDto
{
    PieChart = 1,
    ColumnChart = 2,
    StackedChart = 3,
    ColumnWithLineChart = 4,
    LineChart = 7,
    SankeyDiagram = 8,
    DonutChart = 9,
    SplitPackedBubbleChart = 10,
    HeatMapChart = 11
}
