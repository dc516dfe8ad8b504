/*
 * Carries one analysis chart's settings: stream, axes, chart and grouping choices, row limit,
 * filter text and display colors.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Filters;

namespace Dashboard.Dto.AnalysisComponent;

public class AnalysisComponentDetailsDto
{
    public Guid Id { get; set; }
    public Guid DynamicStreamId { get; set; }
    public string NameEn { get; set; }
    public string NameAr { get; set; }
    public Guid? FirstXAxisId { get; set; }
    /// <summary>
    /// Unlike the other axes this id is not nullable, so an unset value is Guid.Empty.
    /// </summary>
    public Guid SecondXAxisId { get; set; }
    public Guid? YAxisId { get; set; }
    public ChartTypeEnum ChartType { get; set; }
    public DateGroupingEnum DateGrouping { get; set; }
    public MeasureCalculationEnum MeasureCalculation { get; set; }
    public string Where { get; set; }
    /// <summary>
    /// LimitResultMode holds a TopOptionModeEnum and LimitResultOperation a LimitResultModeEnum.
    /// </summary>
    public TopOptionModeEnum LimitResultMode { get; set; }
    public LimitResultModeEnum LimitResultOperation { get; set; }
    public int LimitRowCount { get; set; }
    public string FilterCondition { get; set; }
    public string FilterConditionJson { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public List<string> Colors { get; set; }
    public List<FilterValueDto> StreamFilters { get; set; }
}
