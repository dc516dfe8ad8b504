/*
 * Handles GetChartDataQuery through MediatR. It loads the control and locates the component by one
 * of two routes, depending on whether the control is of dashboard type. It overlays the control's
 * stored filter values on the request and asks the component for its data through the resolver
 * strategy. It then fills in the chart configuration and builds the result DTO. The component is
 * cast to IDataComponent, IChartConfiguration and IChart, so it must implement all three
 * interfaces.
 */
using System.Text.Json;
using Dashboard.Backend.Domain;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Dto.Controls;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Filters;
using MediatR;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Component = Dashboard.Backend.Domain.Models.Components.Component;

namespace Dashboard.Backend.Service.Components.Queries;

/// <summary>
/// Builds one chart's payload: its data, its chart settings with placeholders filled in, its axis
/// labels and its drill-down links. Returns null when the control id or the component id is unknown.
/// </summary>
public class GetChartDataQueryHandler : IRequestHandler<GetChartDataQuery, ComponentDataDto>
{
    /// <summary>
    /// Unwrapped from IOptions once, in the constructor. Supplies ColorSet1 for the "[color]"
    /// placeholder.
    /// </summary>
    private readonly DashboardSettings _dashboardSettings;
    private readonly IControlRepository _controlRepository;
    private readonly IRepository<Component> _componentRepository;
    private readonly IDataResolverStrategy _dataResolverStrategy;

    public GetChartDataQueryHandler(IOptions<DashboardSettings> appSettings,
     IControlRepository controlRepository,
     IRepository<Component> componentRepository,
      IDataResolverStrategy dataResolverStrategy
      )
    {
        _controlRepository = controlRepository;
        _componentRepository = componentRepository;
          _dataResolverStrategy = dataResolverStrategy;
        _dashboardSettings = appSettings.Value;
    }

    public async Task<ComponentDataDto> Handle(GetChartDataQuery request, CancellationToken cancellationToken)
    {
             var control = await _controlRepository.GetById(request.DataComponentRequestDto.controlId);
        if (control == null) return null;
        
        Component? component = null;
        // Dashboard-type controls look the component up by key, passing the "Control" navigation
        // name to FindByKey. An analysis component found this way is then reloaded through
        // GetAnalysisComponentById, using the component's own ControlId.
        if (control.ControlType == Domain.Models.Enums.ControlTypeEnum.Dashboard)
        {
            component = await _componentRepository.FindByKey(request.DataComponentRequestDto.ComponentId
            ,nameof(Domain.Models.Controls.Control));
            if (component is AnalysisComponent)
            {
                component = await _controlRepository.GetAnalysisComponentById(component.Id,component.ControlId);
            }
        }
        else
        {
            // Other controls resolve the component through the control itself. An analysis
            // component is reloaded only when its FirstXAxis came back null.
            component = await control.GetComponentById(request.DataComponentRequestDto.ComponentId,_controlRepository);
            if (component is AnalysisComponent analysis )
            if (analysis.FirstXAxis == null)
            {
                component = await _controlRepository.GetAnalysisComponentById(component.Id,control.Id);
            }
        }
        if (component == null) return null;
        
      // The control's filter values take precedence. Request values whose Id also appears on the
      // control are removed, then all of the control's values are appended. For example, request
      // {A, B} and control {B, C} give A plus the control's B and C. The request's own list is
      // changed in place.
      if (control.FilterValues?.Count>0)
      {
         var requestFilterIds = request.DataComponentRequestDto.FilterValues.Select(f=>f.Id).ToList();
         var sharedFilterIds = control.FilterValues.Where(f=>requestFilterIds.Contains(f.Id)).Select(f=>f.Id).ToList();
         foreach (var id in sharedFilterIds)
      {
       var match= request.DataComponentRequestDto.FilterValues.Find(match=>match.Id.Equals(id));
        request.DataComponentRequestDto.FilterValues.Remove(match);
      }

      request.DataComponentRequestDto.FilterValues.AddRange(control.FilterValues.Select(f=>new FilterValueDto(){
        Id=f.Id,
        SelectKeyValue=f.SelectKeyValue,
        Type=f.Type,
        Values=f.Values
      }));
      }

        // GetData receives the merged filter list built above.
        var query = await ((IDataComponent)component).GetData(request.DataComponentRequestDto,_dataResolverStrategy);

        // Replaces every "[color]" in the stored configuration text with ColorSet1. This happens
        // before parsing, so the text must be valid JSON after the replacement.
        var chartConfiguration = ((IChartConfiguration)component).GetChartConfiguration().Replace("[color]",_dashboardSettings.ColorSet1);
     
        var options = new JsonSerializerOptions
        {
            AllowTrailingCommas = true
        };

object chartConfiguratinObject = null;
        try
        {
            // Newtonsoft parses the text into a JToken object tree. The catch repeats the same
            // call, so invalid JSON throws again and the exception leaves Handle.
            chartConfiguratinObject = Newtonsoft.Json.JsonConvert.DeserializeObject(chartConfiguration);
        }
        catch (Exception ex)
        {
            chartConfiguratinObject = Newtonsoft.Json.JsonConvert.DeserializeObject(chartConfiguration);
        }
        // "[unitvalue]" in both names is replaced with the request's UnitValue. The configuration
        // is returned both as raw text and as the parsed object, and the object is set in two
        // properties.
        var result = new ComponentDataDto()
        {
            Id = request.DataComponentRequestDto.ComponentId,
            Code = component.Code,
            Name = component.Name.Replace("[unitvalue]",request.DataComponentRequestDto.UnitValue),
            NameAr = component.NameAr.Replace("[unitvalue]",request.DataComponentRequestDto.UnitValue),
            ComponentTypeID = component.ComponentType,
            IsQueryDependent = ((IDataComponent)component).IsQueryDependent,
            ComponentQuery = query,
            ComponentConfiguration = chartConfiguratinObject,
            SwitchComponents = component.SwitchComponents,
            ComponentConfigurationAsJson = chartConfiguration,
            ComponentConfigurationObject = chartConfiguratinObject,
            ChartTypeID = ((IChart)component).ChartType,
            Colors = component.Colors,
            Title = component.Title,
            Subtitle = component.SubTitle
        };
        if (component is AnalysisComponent analysisComponent)
        {
            // FirstXAxis is read without a null check. The second X axis and the Y axis fall back
            // to an empty label.
            result.FirstXAxisLabel = analysisComponent.FirstXAxis.DisplayNameEn;
            result.SecondXAxisLabel = analysisComponent.SecondXAxis?.DisplayNameEn ?? "";
            result.YAxisLabel = analysisComponent.YAxis?.DisplayNameEn ??  "";
        }
        // Each drill-down link becomes an item carrying the target control id as a string and its
        // filters as id/index pairs.
        result.DrillDownControls = component.DrillDownControlFilters.Select(c => new DrillDownControlItem()
            {
                Value = c.Value,
                Controlid = c.Controlid.ToString(),
                Filter = c.DrillDownFilters.Select(f => new DrillDownControlItemFilter()
                    { Id= f.FilterId.ToString(), Index = f.Index }).ToList()
            }).ToList();
        return result;
        
    }
}
