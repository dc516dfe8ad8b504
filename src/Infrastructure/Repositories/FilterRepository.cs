/*
 * Reads and writes filter records through the EF Core context, along with the links that tie
 * filters to components and controls. When a filter references a dynamic stream, the stream is not
 * loaded by an Include; it is attached afterwards by a separate call to the injected stream
 * repository. Inserts and deletes call SaveChangesAsync at once, so each one is saved by itself.
 * Component and control filter lists are read without change tracking or auto-includes, while the
 * control lookups by filter id stay tracked and also load the query's data source.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Controls;
using Dashboard.Backend.Domain.Models.Enums;
using Microsoft.EntityFrameworkCore;
using Dashboard.Backend.Domain.Models.Filters;
using Dashboard.Backend.Domain.Interfaces.Repositeries;

namespace Dashboard.Backend.Infrastructure.Repositories;

public class FilterRepository:IFilterRepository
{
    private readonly IDynamicStreamRepository _dynamicStreamRepository;
    public EfDashboardDbContext Context { get; set; }


    public FilterRepository(EfDashboardDbContext context,
        IDynamicStreamRepository dynamicStreamRepository)
    {
        _dynamicStreamRepository = dynamicStreamRepository;
        Context = context;
    }

    public async Task<Filter?> GetById(Guid filterId)
    {
        // Only the component filters are included here; the stream is attached below, and null is
        // returned when no filter has this id.
        var filter = await Context.Filters.
            Include(x => x.ComponentFilters).Where(x=>x.Id==filterId).FirstOrDefaultAsync();

        // The null-conditional check covers both a missing filter and a filter that has no stream
        // id.
        if (filter?.DynamicStreamId is not null)
        {
            filter.DynamicStream =
                await _dynamicStreamRepository.GetById(filter.DynamicStreamId.Value);
        }

        return filter;
    }
    public Task<List<Filter>> GetFiltersByStreamId(Guid streamId)
    {
        // Only filters of the stream-configuration reference type for this stream are returned; an
        // unknown stream id gives an empty list.
        return Context.Filters.Where(x =>
                x.DynamicStreamId == streamId &&
                x.FilterReferenceType == FilterReferenceTypeEnum.StreamConfigurationFilter)
            .ToListAsync();
    }

    public async Task InsertRange(List<Filter> filters)
    {
        await Context.Filters.AddRangeAsync(filters);
        await Context.SaveChangesAsync();
    }

    public async Task Delete(Filter value)
    {
        Context.Filters.Remove(value);
        await Context.SaveChangesAsync();
    }
    public async Task<List<ComponentFilter>> GetComponentFilters(Guid componentId)
    {
        // Because of AsNoTracking, edits to the returned links are not saved by a later
        // SaveChangesAsync on this context; IgnoreAutoIncludes drops configured auto-includes, so
        // only Filter and FilterQuery are loaded.
        return await Context.ComponentFilters
            .AsNoTracking()
            .IgnoreAutoIncludes()
            .Where(x => x.ComponentId == componentId)
            .Include(x => x.Filter)
            .Include(x=>x.FilterQuery)
            .ToListAsync();

    }
    
    public async Task<List<ControlFilter>> GetControlFilters(Guid controlId)
    {
        
        return await Context.ControlFilters
            .AsNoTracking()
            .IgnoreAutoIncludes()
            .Where(x => x.ControlId == controlId)
            .Include(x => x.Filter)
            .Include(x=>x.FilterQuery)
            .ToListAsync();
    }
    
    /// <summary>
    /// The first argument is matched against FilterId and the second against ControlId; the result
    /// is null when no row matches.
    /// </summary>
    public async Task<ControlFilter> GetControlFilterByComponentAndControlId(Guid filterId,Guid id)
    {
        return await Context.ControlFilters
            .Where(x => x.ControlId == id && x.FilterId==filterId)
            .Include(x => x.Filter)
            .Include(x => x.FilterQuery)
            .ThenInclude(x => x.DataSource)
            .FirstOrDefaultAsync();
    }
    
    public async Task<List<ControlFilter>> GetControlFiltersByControlId(List<Guid> filterIds,Guid id)
    {
        return await Context.ControlFilters
            .Where(x => x.ControlId == id &&  filterIds.Contains(x.FilterId))
            .Include(x => x.Filter)
            .Include(x => x.FilterQuery)
            .ThenInclude(x => x.DataSource)
            .ToListAsync();
    }

    public async Task<List<Filter>>GetFilterByIds(List<Guid>filterIds,bool loadDynamicStream=false)
    {
        var filters=await Context.Filters.Where(x => filterIds.Contains(x.Id)).ToListAsync();
        if(loadDynamicStream)
        {
            // Stream ids are gathered from filters that have one, duplicates included, and fetched
            // in one call instead of one call per filter.
            var dynamicStreamIds = filters.Where(x => x.DynamicStreamId.HasValue).Select(x => x.DynamicStreamId.Value).ToList();
            var dynamicStreams = await _dynamicStreamRepository.GetDynamicStreamsByIds(dynamicStreamIds);
            foreach (var filter in filters)
            {
                if (filter.DynamicStreamId.HasValue)
                {
                    // A filter whose stream is not among the fetched streams keeps a null
                    // DynamicStream.
                    filter.DynamicStream = dynamicStreams.FirstOrDefault(x => x.Id == filter.DynamicStreamId.Value);
                }
            }
        }


        return filters;
    }

}
