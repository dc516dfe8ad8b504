using System.ComponentModel;

namespace Dashboard.Backend.Domain.Models.Enums;

/// <summary>
/// Numbering jumps from 5 to 7, and no member is 0, so the default value names no chart.
/// </summary>
public enum ChartTypeEnum
{
    [Description("PieChart")]
    PieChart = 1,
    [Description("ColumnChart")]
    ColumnChart = 2,
    [Description("StackedChart")]
    StackedChart = 3,
    [Description("ColumnWithLineChart")]
    ColumnWithLineChart = 4,
    [Description("Table")]
    Table = 5,
    [Description("LineChart")]
    LineChart = 7,
    [Description("SankeyDiagram")]
    SankeyDiagram = 8,
    [Description("DonutChart")]
    DonutChart = 9,
    [Description("SplitPackedBubbleChart")]
    SplitPackedBubbleChart = 10,
    [Description("HeatMapChart")]
    HeatMapChart = 11,
}
