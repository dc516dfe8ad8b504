/*
 * Reads controls, components and filters through the EF Core context. When an item names a dynamic
 * stream, it is loaded through the stream repository and attached to the result. Most reads are
 * untracked. The exceptions are the filter lookup and the deactivation, which changes a tracked
 * control and saves it.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Models.Widgets;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.Infrastructure.Repositories;

public class ControlRepository : IControlRepository
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;
    private EfDashboardDbContext _context { get; set; }

    public ControlRepository(EfDashboardDbContext context, IDynamicStreamRepository dynamicStreamRepository)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
        _context = context;
    }

    /// <summary>
    /// Dashboards are checked first. A matching dashboard is copied field by field into a new
    /// Control, which carries no components even when loadComponents is true. Only when no
    /// dashboard has this id is the Controls set queried.
    /// </summary>
    public async Task<Control?> GetById(Guid id, bool loadComponents = false)
    {
        var dashboard = await _context.Dashboards.FindAsync(id);
        if (dashboard != null)
        {
            return new Control()
            {
                Id = dashboard.Id,
                Name = dashboard.Name,
                Code = dashboard.Code,
                IsActive = dashboard.IsActive,
                ControlType = dashboard.ControlType,
                Configuration = dashboard.Configuration,
                TempConfiguration = dashboard.TempConfiguration,
                CreatedBy = dashboard.CreatedBy,
                CreateDate = dashboard.CreateDate,
                UpdatedBy = dashboard.UpdatedBy,
                UpdatedAt = dashboard.UpdatedAt
            };
        }

        // AsSplitQuery runs each included collection as its own SQL query, which matters only once
        // DirectComponents is included.
        var controlQueryable = _context.Controls
            .AsNoTracking()
            .Where(x => x.Id == id)
            .AsSplitQuery();

        if (loadComponents)
            controlQueryable = controlQueryable.Include(x => x.DirectComponents);

        return await controlQueryable.FirstOrDefaultAsync();
    }



    /// <summary>
    /// Filters on both ids, so a component under a different control is not found. When no row
    /// matches, null is returned despite the non-nullable return type.
    /// </summary>
    public async Task<Component> GetComponentById(Guid componentId, Guid controlId)
    {
        var component = await _context.Components
            .AsNoTracking()
            .Where(x => x.Id == componentId && x.ControlId == controlId)
            .Include(x => x.DrillDownControlFilters)
            .Include(x => x.Control)
            .Include(x => x.DataSource)
            .FirstOrDefaultAsync();

        // Only analysis components have their dynamic stream loaded; other component kinds come
        // back as queried.
        if (component is not AnalysisComponent analysisComponent)
            return component!;


        if (!analysisComponent.DynamicStreamId.HasValue)
        {
            return component!;
        }

        analysisComponent.DynamicStream =
            await _dynamicStreamRepository.GetById(analysisComponent.DynamicStreamId.Value);

        return component!;
    }

    /// <summary>
    /// This query is tracked by the context, unlike the component reads, so the attached
    /// DynamicStream belongs to a tracked entity.
    /// </summary>
    public async Task<Filter?> GetFilterById(Guid filterId)
    {
        var filter = await _context.Filters
            .Where(x => x.Id == filterId)
            .FirstOrDefaultAsync();

        if (filter != null && filter.DynamicStreamId.HasValue)
        {
            filter.DynamicStream = await _dynamicStreamRepository.GetById(filter.DynamicStreamId.Value);
        }

        return filter;
    }

    /// <summary>
    /// Returns false when no control has the id; otherwise the control is saved with IsActive false
    /// and true is returned.
    /// </summary>
    public async Task<bool> SetControlAsInActive(Guid controlId)
    {
        var control = await _context.Controls.FindAsync(controlId);
        if (control == null)
        {
            return false;
        }

        control.IsActive = false;

        // Update marks the whole entity as modified, so the save writes every column, not only
        // IsActive.
        _context.Controls.Update(control);
        await _context.SaveChangesAsync();

        return true;
    }

    /// <summary>
    /// IgnoreAutoIncludes drops navigations the model loads by default; only DirectComponents is
    /// then added back.
    /// </summary>
    public async Task<List<Control>> All()
    {
        return await _context.Controls
            .AsNoTracking()
            .IgnoreAutoIncludes()
            .Include(x => x.DirectComponents)
            .ToListAsync();
    }

    /// <summary>
    /// The same as All but with no navigations loaded.
    /// </summary>
    public async Task<List<Control>> GetControls()
    {
        return await _context.Controls
            .AsNoTracking()
            .IgnoreAutoIncludes()
            .ToListAsync();
    }

    public async Task<AnalysisComponent?> GetAnalysisComponentById(Guid componentId, Guid controlId)
    {
        var component = await _context.AnalysisComponents
            .AsNoTracking()
            .Where(x => x.Id == componentId && x.ControlId == controlId)
            .Include(x => x.FirstXAxis)
            .Include(x => x.YAxis)
            .Include(x => x.SecondXAxis)
            .Include(x => x.DrillDownControlFilters)
            .FirstOrDefaultAsync();


        if (component != null && component.DynamicStreamId.HasValue)
        {
            component.DynamicStream = await _dynamicStreamRepository.GetById(component.DynamicStreamId.Value);
        }

        return component;
    }

    public async Task<WidgetComponent?> GetWidgetComponentById(Guid componentId, Guid controlId)
    {
        var component = await _context.WidgetComponents.AsNoTracking()
            .Where(x => x.Id == componentId && x.ControlId == controlId)
            .FirstOrDefaultAsync();
        
        // An empty Guid is treated like a missing stream id, so no stream lookup is made for it.
        if (component != null && component.DynamicStreamId != null && component.DynamicStreamId != Guid.Empty)
        {
            component.DynamicStream = await _dynamicStreamRepository.GetById(component.DynamicStreamId.Value);
        }


        return component;
    }

    /// <summary>
    /// Deleted components are left out. Axes and drill-down filters are included, but the dynamic
    /// stream is not attached to the results.
    /// </summary>
    public async Task<List<AnalysisComponent?>?> GetAnalysisComponentsByStreamId(Guid requestStreamId)
    {
        return await _context.AnalysisComponents
            .AsNoTracking()
            .Where(x => x.DynamicStreamId == requestStreamId && !x.IsDeleted)
            .Include(x => x.FirstXAxis)
            .Include(x => x.YAxis)
            .Include(x => x.SecondXAxis)
            .Include(x => x.DrillDownControlFilters)
            .ToListAsync();
    }
}
