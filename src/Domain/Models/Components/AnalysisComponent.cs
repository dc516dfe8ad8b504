/*
 * Describes an analysis chart whose SQL query and chart configuration come from builders chosen by
 * ChartType through the static StaticData.ChartBuilderStrategy. GetQuery gathers the axes,
 * aggregation, date grouping, row limits, where clause and table name into a QueryBuilderDto and
 * hands it to the chosen query builder. GetData asks the supplied resolver strategy for the
 * resolver that matches this runtime type, then passes it this component together with the
 * request's filter values.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.DataRequest;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.Backend.Domain.Models.Components;

public class AnalysisComponent : Component, IDataComponent, IChart, IChartConfiguration, IValidatableObject
{
    public DataSourceEnum DataSourceEnum { get; set; }
    public ColumnField YAxis { get; set; }
    public List<ColumnField>? YAxisModes { get; set; }
    public Guid? YAxisId { get; set; }
    public ColumnField SecondXAxis { get; set; }
    public Guid? SecondXAxisId { get; set; }
    public ColumnField FirstXAxis { get; set; }
    public Guid? FirstXAxisId { get; set; }
    public MeasureCalculationEnum MeasureCalculation { get; set; }
    public Guid? DynamicStreamId { get; set; }
    public DynamicStream? DynamicStream { get; set; }
    public string? TableName { get; set; }
    public DateGroupingEnum DateGrouping { get; set; }
    public string? Where { get; set; }
    public bool IsQueryDependent { get; set; }
    public ChartTypeEnum ChartType { get; set; }
    public string? FilterCondition { get; set; }
    public string? FilterConditionJson { get; set; }
    public List<StreamControlFilters> StreamFilters { get; set; }
    public LimitResultModeEnum LimitResultOperation { get; set; }
    public TopOptionModeEnum LimitResultMode { get; set; }
    public int LimitRowCount { get; set; }
    /// <summary>
    /// The builder is chosen again on every call, so a change to ChartType takes effect on the next
    /// query without any other reset.
    /// </summary>
    public string GetQuery()
    {
        var builderStrategy = StaticData.ChartBuilderStrategy.CreateQueryBuilder(ChartType);
        // ToList makes a copy, so adding YAxis below never changes the stored YAxisModes list; a
        // null list starts empty. For example, modes [A, B] with YAxis C give [A, B, C].
        var yAxises = YAxisModes?.ToList() ?? new List<ColumnField>();
        if (YAxis is not null)
            yAxises.Add(YAxis);
        var builder = new QueryBuilderDto
        {
            DataSource = DataSourceEnum,
            FirstXAxis = FirstXAxis,
            SecondXAxis = SecondXAxis,
            YAxises = yAxises,
            AggregationFunction = MeasureCalculation,
            DateGrouping = DateGrouping,
            WhereCondition = GetWhere(),
            TableName = GetTableName(),
            SourceFilterCondition = FilterCondition,
            LimitRowCount = LimitRowCount,
            LimitResultOperation = LimitResultOperation,
            LimitResultMode = LimitResultMode
        };

        return builderStrategy.GenerateQuery(builder);
    }

    /// <summary>
    /// The configuration comes from the configuration builder chosen by ChartType; no other
    /// property of this component is passed to it.
    /// </summary>
    public string GetChartConfiguration()
    {
        var strategy = StaticData.ChartBuilderStrategy.CreateConfigurationBuilder(ChartType);
        return strategy.GenerateConfiguration();
    }

    private string GetWhere()
    {
        // The [where] token is always kept in the result. A Where of "x > 1" gives "x > 1 AND
        // [where]", and a null Where gives just "[where]".
        return Where is not null ? Where + " AND [where]" : "[where]";
    }

    public string GetTableName()
    {
        // A loaded DynamicStream takes precedence, so TableName is used only when DynamicStream is
        // null; in that case the result can itself be null.
        return this.DynamicStream is null ? TableName : this.DynamicStream.TableName;
    }

    public Task<object> GetData(DataComponentRequestDto dataComponentRequestDto, IDataResolverStrategy dataResolverStrategy)
    {
        // GetType returns the concrete type, which implements IChart, so it meets the interface
        // check in ChartDataResolverFactory.AppliesTo.
        var strategy = dataResolverStrategy.Create(GetType());
        return strategy.Resolve(new(this, dataComponentRequestDto.FilterValues, false, null, null));
    }

    /// <summary>
    /// This always returns an empty list, so standard validation never reports errors for this
    /// component.
    /// </summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        return new List<ValidationResult>();
    }
}
