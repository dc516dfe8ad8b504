/*
 * Chart widget that builds its own aggregate SQL. GetQuery walks the figures by Order, turns each
 * one into a ROUND(aggregate, 2) select item, then appends FROM with the table from GetTableName
 * and the clause from GetWhere. GetData hands the widget to a resolver chosen by its type.
 * GetChartConfiguration takes JSON from the builder for ChartType, which defaults to PieChart.
 */
using System.ComponentModel.DataAnnotations;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.DataRequest;
using Newtonsoft.Json;

namespace Dashboard.Backend.Domain.Models.Widgets;

public class WidgetComponent : Component, IDataComponent,IChart,IChartConfiguration, IValidatableObject
{
    public string Title { get; set; }
    public DataSourceEnum DataSourceEnum { get; set; } //Primary
    public ChartTypeEnum ChartType { get; set; }=ChartTypeEnum.PieChart;

    public int WidgetType { get; set; }
    public List<WidgetFigure> Figures { get; set; }


    public Guid? DynamicStreamId { get; set; }
    public DynamicStream? DynamicStream { get; set; }
    public string? TableName { get; set; } //If no dynamic stream
    public bool IsQueryDependent { get; set; }
    public string? Where { get; set; }

    public string GetQuery()
    {
        var query = "SELECT ";

        var figures = Figures.OrderBy(x => x.Order).ToList();
        foreach (var figure in figures)
        {
            if (figure.IsMeasure)
            {
                // A measure figure adds one select item for each measure of the stream, all with
                // the figure's calculation and condition; with no stream it adds none.
                foreach (var measure in DynamicStream?.Measures ?? [])
                {
                    query += GetSelectColumn(figure.Calculation, measure.ColumnName, figure.Condition);
                }
            }
            else
            {
                query += GetSelectColumn(figure.Calculation, figure.Column?.ColumnName, figure.Condition);
            }
        }

        // Every item ends with " ,", so the last character is cut; for example, one Sum on Amount
        // over Sales gives SELECT ROUND(SUM (Amount),2)  FROM Sales  Where [where].
        query = query.Substring(0, query.Length - 1);
        query += " FROM " + GetTableName() + " " + GetWhere();

        return query;
    }

    public async Task<object> GetData(DataComponentRequestDto dataComponentRequestDto,IDataResolverStrategy dataResolverStrategy)
    {
        var dataResolver = dataResolverStrategy.Create(GetType());

        // Unlike FilterQuery, no Oracle control id is passed here; the last two arguments are
        // null.
        return await dataResolver.Resolve(new GetDataResolverDto(this, dataComponentRequestDto.FilterValues, false, null, null));
    }

    public string GetChartConfiguration()
    {
        var strategy = StaticData.ChartBuilderStrategy.CreateConfigurationBuilder(ChartType);
        return strategy.GenerateConfiguration();
    }

    public string GetTableName()
    {
        // The stream's table wins; TableName is used only when no stream is attached.
        return DynamicStream == null ? TableName : DynamicStream.TableName;
    }


    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // Returns no results, so this object adds no checks of its own.
        return Enumerable.Empty<ValidationResult>();
    }

    private string GetSelectColumn(AggregateEnum calculation, string? columnName, string? condition)
    {
        string sqlSelect = "";

        string columName = columnName;
        // A condition wraps the column in CASE WHEN condition THEN column END, so rows that fail
        // it become NULL and the aggregate ignores them; for example, Count with Status = 1 counts
        // only those rows.
        if (condition != null)
        {
            columName = $"CASE WHEN {condition} THEN {columnName} END";
        }

        switch (calculation)
        {
            case AggregateEnum.Sum:
                sqlSelect = $"ROUND(SUM (" + columName + "),2) ,";
                break;
            case AggregateEnum.Count:
                sqlSelect = $"ROUND(COUNT (" + columName + "),2) ,";
                break;
            case AggregateEnum.Countdistinct:
                sqlSelect = $"ROUND(COUNT (DISTINCT " + columName + "),2) ,";
                break;
            case AggregateEnum.Avg:
                sqlSelect = $"ROUND(AVG (" + columName + "),2) ,";
                break;
            case AggregateEnum.Min:
                sqlSelect = $"ROUND(MIN (" + columName + "),2) ,";
                break;
            case AggregateEnum.Max:
                sqlSelect = $"ROUND(MAX (" + columName + "),2) ,";
                break;
        }

        return sqlSelect;
    }


    private string GetWhere()
    {
        // With no Where set, the literal text " Where [where]" is appended unchanged.
        return Where != null ? Where : " Where [where]";
    }
}
