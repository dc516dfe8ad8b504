/*
 * Carries one component as the client sees it: identity, type and chart type, and query and
 * configuration as untyped objects plus a JSON string. It also holds switch links, colors, titles,
 * axis labels and drill-down controls. DataSource, DynamicStreamId and DimensionId are nullable,
 * so a component may carry none of them, and the object members hold whatever shape is put in
 * them.
 */
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Controls;
using Dashboard.Dto.DynamicStream;

namespace Dashboard.Dto.DataRequest;

public class ComponentDataDto
{
    public Guid Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string NameAr { get; set; }
    public ComponentTypeEnum ComponentTypeID { get; set; }
    public ChartTypeEnum ChartTypeID { get; set; }
    public bool IsQueryDependent { get; set; }
    public bool IsActive { get; set; }
    public string ComponentWidth { get; set; }
    public Guid ControlId { get; set; }
    public object ComponentQuery { get; set; }
    public object ComponentConfiguration { get; set; }
    public string ComponentConfigurationAsJson { get; set; }
    public object ComponentConfigurationObject { get; set; }
    public List<string> SwitchComponents { get; set; }
    public ControlConfigurationSwitchDto Switch { get; set; }
    public List<string> Colors { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string FirstXAxisLabel { get; set; }
    public string SecondXAxisLabel { get; set; }
    public string YAxisLabel { get; set; }
    public List<DrillDownControlItem> DrillDownControls { get; set; }
    public DataSourceEnum? DataSource { get; set; }
    public Guid? DynamicStreamId { get; set; }
    public Guid? DimensionId { get; set; }
    public ColumnFieldDto Dimension { get; set; }
}
