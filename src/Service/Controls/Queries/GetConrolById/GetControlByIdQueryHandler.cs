/*
 * Builds a control-with-components view for a given id, which may name either a dashboard or a
 * control. It first looks for a dashboard with that id. If one exists, it loads the components
 * referenced by the dashboard's component links and copies the dashboard's fields into a new
 * Control. If none exists, it loads the control and asks it for its components through the filter
 * repository. It then fills the DTO from the control, parses its TempConfiguration JSON, fetches
 * its modes, and maps each component in Order through Selector. Selector reads switch settings
 * from the dashboard links only when the control type is Dashboard.
 */
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.Controls;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.DynamicStream;
using MediatR;
using Newtonsoft.Json;
namespace Dashboard.Backend.Service.Controls.Queries.GetConrolById;

public class GetControlByIdQueryHandler : IRequestHandler<GetControlByIdQuery, ControlWithComponentsDto>
{
    private readonly IRepository<global::Dashboard.Backend.Domain.Models.Components.Component> _componentRepository;
    private readonly IControlRepository _controlRepository;
    private readonly IRepository<DashBoardEntity> _dashboardRepository;
    private readonly IFilterRepository _filterRepository;
    public GetControlByIdQueryHandler(
        IRepository<global::Dashboard.Backend.Domain.Models.Components.Component> componentRepository,
        IRepository<DashBoardEntity> dashboardRepository
        , IControlRepository controlRepository, IFilterRepository filterRepository)
    {
        _componentRepository = componentRepository;
        _dashboardRepository = dashboardRepository;
        _controlRepository = controlRepository;
        _filterRepository = filterRepository;
    }

    public async Task<ControlWithComponentsDto> Handle(GetControlByIdQuery request, CancellationToken cancellationToken)
    {
        // Set before any component query runs, so the component lookup below loads only the
        // navigation it names explicitly.
        _componentRepository.IgnoreAutoIncludes = true;
        ControlWithComponentsDto controlWithComponentsDto = new();

        // The same request id is tried as a dashboard id first; the control repository is
        // consulted only when no dashboard matches.
        List<DashBoardEntity> dashboardResult = await _dashboardRepository.FindBy(x => x.Id == request.ControlId,
            x => x.DashboardComponents);

        // Stays empty on the control path, so Selector finds no dashboard link there.
        List<DashboardComponent> dashboardComponents = new();
        List<global::Dashboard.Backend.Domain.Models.Components.Component> components;
        Control control;
        if (dashboardResult.Count > 0)
        {
            dashboardComponents = dashboardResult[0].DashboardComponents.ToList();
            List<Guid> dashboardComponentIds = dashboardComponents.Select(x => x.ComponentId).ToList();
            List<global::Dashboard.Backend.Domain.Models.Components.Component> comonentDashboardResult =
                await _componentRepository.FindBy(x => dashboardComponentIds.Contains(x.Id), x => x.Control);

            // A dashboard whose linked components all fail to load yields an empty DTO, not a
            // dashboard with an empty component list.
            if (comonentDashboardResult.Count == 0) return new ControlWithComponentsDto();
            // A transient Control built from the dashboard row lets the mapping below treat both
            // paths the same way.
            control = new Control
            {
                Id = dashboardResult[0].Id,
                Name = dashboardResult[0].Name,
                NameAr = dashboardResult[0].NameAr,
                Code = dashboardResult[0].Code,
                IsActive = dashboardResult[0].IsActive,
                ControlType = dashboardResult[0].ControlType,
                Configuration = dashboardResult[0].Configuration,
                TempConfiguration = dashboardResult[0].TempConfiguration,
                CreatedBy = dashboardResult[0].CreatedBy,
                CreateDate = dashboardResult[0].CreateDate,
                UpdatedBy = dashboardResult[0].UpdatedBy,
                UpdatedAt = dashboardResult[0].UpdatedAt
            };
            components = comonentDashboardResult;
        }
        else
        {
            Control? controlResult = await _controlRepository.GetById(request.ControlId, true);

            if (controlResult == null) return new ControlWithComponentsDto();

            control = controlResult;
            components = await control
                .GetComponents(_filterRepository);
        }


        controlWithComponentsDto.Id = control.Id;
        controlWithComponentsDto.Name = control.Name;
        controlWithComponentsDto.NameAr = control.NameAr;
        controlWithComponentsDto.Code = control.Code;
        controlWithComponentsDto.ControlTypeId = control.ControlType;
        Console.WriteLine(control.TempConfiguration);
        // A null TempConfiguration becomes an empty string, which Newtonsoft deserializes to a
        // null Configuration instead of throwing.
        controlWithComponentsDto.Configuration =
            JsonConvert.DeserializeObject<ControlConfigurationDto>(control.TempConfiguration ?? string.Empty);
        controlWithComponentsDto.Modes = await control.GetModes();
        // OrderBy is stable, so components with equal Order keep the order the repository returned
        // them in.
        controlWithComponentsDto.ComponentList = components.OrderBy(x => x.Order)
            .Select(component => Selector(component, control, dashboardComponents)).ToList();
        return controlWithComponentsDto;
    }


    /// <summary>
    /// Maps one component to its DTO. Axis details are filled only for analysis components. Switch
    /// data comes from the component itself for ordinary controls, or from the matching dashboard
    /// link's JSON for dashboards.
    /// </summary>
    private ComponentDataDto Selector(Domain.Models.Components.Component component,
        Control control, List<DashboardComponent> dashboardComponents)
    {
        // Any component that is not an IChart is reported with the Table chart type.
        ChartTypeEnum chartTypeId = component is IChart chartComponent ? chartComponent.ChartType : ChartTypeEnum.Table;
        ComponentDataDto result = new()
        {
            Id = component.Id,
            Code = component.Code,
            Name = component.Name,
            NameAr = component.NameAr,
            ComponentTypeID = component.ComponentType,
            ChartTypeID = chartTypeId,
            IsQueryDependent = ((IDataComponent)component).IsQueryDependent,
            ComponentWidth = component.Width,
            IsActive = component.IsActive
        };
        result.DataSource = component.DataSource?.DataSourceEnum;

        if (component is AnalysisComponent)
        {
            // If the component has no stream id, the first X axis's dimension id is used. When
            // both are null, the value stays null.
            result.DynamicStreamId = ((AnalysisComponent)component).DynamicStreamId ??
                                     ((AnalysisComponent)component).FirstXAxis?.DimensionId;
            // The second X axis takes precedence. For example, with SecondXAxisId null and
            // FirstXAxisId 5, DimensionId becomes 5, and Dimension below is built from the first
            // axis.
            result.DimensionId = ((AnalysisComponent)component).SecondXAxisId ??
                                 ((AnalysisComponent)component).FirstXAxisId;
            ColumnField? xAxis = ((AnalysisComponent)component).SecondXAxis ??
                                 ((AnalysisComponent)component).FirstXAxis;
            result.Dimension = xAxis == null
                ? null
                : new ColumnFieldDto
                {
                    Id = xAxis.Id,
                    DisplayNameAr = xAxis.DisplayNameAr,
                    DisplayNameEn = xAxis.DisplayNameEn,
                    ColumnName = xAxis.ColumnName,
                    ColumnType = xAxis.ColumnType,
                    DescriptionColumnName = xAxis.DescriptionColumnName
                };
        }

        // Relies on the component's Control being loaded. On the dashboard path it is requested
        // explicitly by the include in FindBy.
        result.ControlId = component.Control.Id;
        if (control.ControlType != ControlTypeEnum.Dashboard)
        {
            result.SwitchComponents = component.SwitchComponents;
        }
        else
        {
            // The first link whose ComponentId matches is used. With no link or an empty value,
            // the result is returned without any switch data.
            string? switchConfiguration = dashboardComponents.FirstOrDefault(d => d.ComponentId == component.Id)
                ?.SwitchConfiguration;
            if (string.IsNullOrEmpty(switchConfiguration))
            {
                return result;
            }

            // The JSON is read as a switch object first. If that throws for any reason, it is read
            // as a list of component codes. If the second parse also fails, its exception
            // propagates to the caller.
            try
            {
                result.Switch = JsonConvert.DeserializeObject<ControlConfigurationSwitchDto>(switchConfiguration);
            }
            catch
            {
                result.SwitchComponents = JsonConvert.DeserializeObject<List<string>>(switchConfiguration);
            }
        }

        return result;
    }
}
